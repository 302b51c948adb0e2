/*
 * Plays battle music on this object's AudioSource at a volume stored in PlayerPrefs. On Start, if
 * the persistent menu music object exists, iTween fades it to silence over two seconds, then
 * DestroyMenuMusic removes it and starts a random battle track; otherwise a random track plays at
 * once. The Messenger events "music_play", "music_pause" and "music_volume" switch tracks, pause
 * or resume, and set and save the volume, with listeners added in OnEnable and removed in
 * OnDisable. A track change while audio is playing fades the current clip out over one second, and
 * FadeOutComplete then swaps the clip and restores the volume.
 */
using UnityEngine;

public class GameMusicManager : MonoBehaviour
{
    private GameObject menuMusic;
    /// <summary>
    /// Static so other code can read the saved music volume without a reference to this component;
    /// Awake loads it before Start plays anything.
    /// </summary>
    public static float musicVolume;
    /// <summary>
    /// Must match the number of cases in LoadMusicResource, because the integer Random.Range
    /// excludes its upper bound, so 4 gives 0 to 3.
    /// </summary>
    private int numberOfBattleMusicTracks = 4;
    private UISlider musicVolumeSlider;

    private void Awake()
    {
        // Falls back to 0.5 when no volume has been saved yet.
        musicVolume = PlayerPrefs.GetFloat("musicVolume", 0.5f);
    }

    private void Start()
    {
            // load the battle music from the menu and transition this scenes music into it
            menuMusic = GameObject.Find("MenuMusicManagerPrefab");

            if(menuMusic != null)
            {
                // "ignoretimescale" keeps the fade running even when Time.timeScale is zero; when
                // it finishes, iTween calls DestroyMenuMusic on this object by name.
                iTween.AudioTo(menuMusic, iTween.Hash( "volume" , 0.0f, "time", 2.0f, "oncomplete", "DestroyMenuMusic",  "oncompletetarget", gameObject, "ignoretimescale", true));
            }
            else
            {
                // No menu music to fade, so the random track starts straight away at the saved
                // volume.
                FadeOutComplete(LoadMusicResource());
            }
    }

    ////////////////////
    // MESSAGE EVENTS //
    ////////////////////
    private void OnEnable()
    {
        // register for these events through the messenger
        Messenger<AudioClip>.AddListener("music_play", OnMusicChange);
        Messenger<bool>.AddListener("music_pause", OnMusicPause);
        Messenger<float>.AddListener("music_volume", OnMusicVolumeChange);
    }

    private void OnDisable()
    {
        Messenger<AudioClip>.RemoveListener("music_play", OnMusicChange);
        Messenger<bool>.RemoveListener("music_pause", OnMusicPause);
        Messenger<float>.RemoveListener("music_volume", OnMusicVolumeChange);
    }

    ///////////////////////
    // FUNCTIONAL CLASSES:
    ///////////////////////

    // Change the value of the music audio
    private void OnMusicVolumeChange(float newVolume)
    {
        musicVolume = newVolume;
        // Applies the new volume to the playing source at once; Save writes PlayerPrefs to disk so
        // the value survives a restart.
        this.audio.volume = musicVolume;
        PlayerPrefs.SetFloat("musicVolume", musicVolume);
        PlayerPrefs.Save();
    }

    //Destroy the menu music that was faded out and fade out level music
    private void DestroyMenuMusic()
    {
        if(menuMusic != null)
        {
            Destroy(menuMusic);
            Resources.UnloadUnusedAssets();
        }
        // If this source is not playing, OnMusicChange starts the clip directly; otherwise it
        // fades the current clip out first.
        OnMusicChange(LoadMusicResource());
    }

    //Load the music clip to be played
    private AudioClip LoadMusicResource()
    {
        // Yields 0 to 3 with the current track count, so the default case is reached only if that
        // count is raised without adding cases.
        int number = Random.Range(0, numberOfBattleMusicTracks);

        AudioClip result = new AudioClip();

        switch(number)
        {
            case 0:
                result = (AudioClip)Resources.Load("Music/TRIAL BY FIRE");
                break;
            case 1:
                result = (AudioClip)Resources.Load("Music/FORBIDDEN CONFLICT");
                break;
            case 2:
                result = (AudioClip)Resources.Load("Music/DEATH HUNTER");
                break;
            case 3:
                result = (AudioClip)Resources.Load("Music/BLACK ATMOSPHERE");
                break;
            default:
                result = (AudioClip)Resources.Load("Music/TRIAL BY FIRE");
                break;
        }
        return result;
    }

    // Set music to the new newMusic, set the volume and play
    private void FadeOutComplete(AudioClip newMusic)
    {
        // The volume must be restored here because the fade in OnMusicChange leaves the source at
        // zero.
        this.audio.volume = musicVolume;
        this.audio.clip = newMusic;
        this.audio.Play();
    }

    // Change into new music by starting to fade out currently playing music
    private void OnMusicChange(AudioClip newMusic)
    {
        if (this.audio.isPlaying)
        {
            // Fades this source to zero over one second; "oncompleteparams" hands newMusic to
            // FadeOutComplete, which swaps the clip and restores the volume.
            iTween.AudioTo(gameObject, iTween.Hash( "volume" , 0.0f, "time", 1.0f, "oncomplete", "FadeOutComplete", "oncompletetarget", gameObject, "oncompleteparams", newMusic, "ignoretimescale", true));
        }
        else
        {
            this.audio.volume = musicVolume;
            this.audio.clip = newMusic;
            this.audio.Play();
        }
    }

    // Pause/unpause the music
    private void OnMusicPause(bool pause)
    {
        // Pauses only when something is playing; any false value calls Play, whether or not the
        // music was paused.
        if(pause && this.audio.isPlaying)
        {
            this.audio.Pause();
        }
        else if(!pause)
        {
            this.audio.Play();
        }
    }
}
