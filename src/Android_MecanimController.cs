/*
 * Sets the Animator's Speed, Firing and Alive parameters from the unit's movement state and life,
 * but only while the unit isn't hidden and its skinned mesh is visible to a camera. Each setter
 * stores its value before touching the Animator. That way, values set before an Animator exists
 * are replayed by the anim getter once it finds one.
 */
using UnityEngine;

public class Android_MecanimController : MonoBehaviour {

	private UnitManager myUnitManager;
	private Renderer myRenderer;
	private float _speed = -1;
	private Animator _anim = null;
	private float _firing = -1;
	private float _alive = -1;
	
	/// <summary>
	/// The Animator is cached on the first lookup that finds it. A stored value of -1 means never
	/// set, so only values that were actually set are replayed.
	/// </summary>
	private Animator anim
	{
		get
		{
			if (_anim == null) {
				_anim = GetComponent<Animator> ();
				if (_anim != null) {
					if (_alive >= 0) {
						Alive = _alive;
					}
					if (_firing >= 0) {
						Firing = _firing;
					}
					if (_speed >= 0) {
						Speed = _speed;
					}
				}
			}
			return _anim;
		}
	}
	
	private float Speed
	{
		get
		{
			return anim.GetFloat ("Speed");
		}
		set
		{
			_speed = value;
			
			if (anim == null)
				return;
			
			anim.SetFloat ("Speed", _speed);
		}
	}
	
	private float Firing
	{
		get
		{
			return (anim.GetBool ("Firing") ? 1 : 0);
		}
		set
		{
			_firing = value;

			if (anim == null)
				return;
			
			if (_firing > 0.0f) {
				anim.SetBool ("Firing", true);
			} else {
				anim.SetBool ("Firing", false);
			}
		}
	}
	
	private float Alive
	{
		get
		{
			return (anim.GetBool ("Alive") ? 1 : 0);
		}
		set
		{
			_alive = value;
			
			if (anim == null)
			{
				return;
			}
			
			if (_alive > 0.0f) {
				anim.SetBool ("Alive", true);
			} else {
				anim.SetBool ("Alive", false);
			}
		}
	}
	// Use this for initialization
	void Start () {
	myRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
		myUnitManager = GetComponent<UnitManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (myUnitManager != null && !myUnitManager.thisUnitStats.hidden && myRenderer.isVisible) {
			if(myUnitManager.CurrentUnitMovementState() == UnitMovementStates.Moving) { 
				Speed = 1;
				Firing = 0;
			}
			else if(myUnitManager.CurrentUnitMovementState() == UnitMovementStates.MovingSlow) {
				Speed = 0.4f;
				Firing = 0;
			} else { 
				Speed = 0;
			}
			if(myUnitManager.NotDeadYet()) { 
				Alive = 1;
			} else { 
				Alive = 0;
			}
		}
	}
	protected void PlayAtEaseAnimation() {
		Firing = 0;
	}
	/// <summary>
	/// Every mount type sets Firing the same way.
	/// </summary>
	protected void PlayGunfireAnimation(WeaponMountTypes input=WeaponMountTypes.Rifle){
		Firing = 1;
	}
}
