// Stand-in for the Unity engine's presentation parts: renderers, materials, meshes, textures,
// audio, animation and the camera. Plain state holders: they keep what the game sets so it can
// be read back; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader under the asked name, even one no shader has. Unity's
		/// Shader.Find returns null when the name is not found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(1, width * height)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; foreach (var kv in source.colors) colors[kv.Key] = kv.Value; foreach (var kv in source.floats) floats[kv.Key] = kv.Value; name = source.name; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material shared;
		Material own;
		public bool enabled { get; set; } = true;
		public bool isVisible { get; set; } = true;
		public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }
		/// <summary>The object's own copy of its material, made on first use as Unity does.</summary>
		public Material material
		{
			get { if (own == null && shared != null) own = new Material(shared); return own; }
			set { own = value; shared = value; }
		}
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public Color startColor, endColor;
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name) { return new AudioClip { name = name }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		/// <summary>
		/// Only a flag here: nothing starts the clip when the source wakes, unlike Unity, which
		/// plays it on enable when this is set.
		/// </summary>
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public float time { get; set; }
		/// <summary>The clips played with PlayOneShot, newest last.</summary>
		public List<AudioClip> oneShots { get; } = new List<AudioClip>();
		/// <summary>
		/// isPlaying stays true until Pause or Stop, and time does not advance. In Unity a clip
		/// that does not loop stops playing on its own at its end.
		/// </summary>
		public void Play() { isPlaying = clip != null; time = 0f; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
		/// <summary>
		/// volumeScale is ignored here, while Unity scales the one shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
	}

	public enum WrapMode { Loop = 2 }

	public class AnimationState
	{
		public string name;
		public float speed = 1f, time, length = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		internal AnimationClip clip;
	}

	/// <summary>A call that a clip makes at a time of its course: the function is sent to the animated object when playing passes that time, either way.</summary>
	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>A curve through its keys: straight between two keys, flat before the first and after the last.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	/// <summary>A clip as the scene's animations hold it: its length, the events it sends and the float values it animates.</summary>
	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		internal readonly List<KeyValuePair<string[], AnimationCurve>> curves = new List<KeyValuePair<string[], AnimationCurve>>();
		internal readonly List<Type> curveTypes = new List<Type>();
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
		/// <summary>Animates a float field or property of a component of the object at the path below the animated one ("" for itself).</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			curves.Add(new KeyValuePair<string[], AnimationCurve>(new[] { relativePath, propertyName }, curve));
			curveTypes.Add(type);
		}
		internal void Sample(GameObject root, float time)
		{
			for (int i = 0; i < curves.Count; i++)
			{
				Transform t = root.transform.Find(curves[i].Key[0]);
				Component c = t == null ? null : t.gameObject.GetComponent(curveTypes[i]);
				if (c == null) continue;
				object value = curves[i].Value.Evaluate(time);
				System.Reflection.FieldInfo f = curveTypes[i].GetField(curves[i].Key[1]);
				if (f != null) f.SetValue(c, value);
				else curveTypes[i].GetProperty(curves[i].Key[1])?.SetValue(c, value);
			}
		}
	}

	/// <summary>Legacy animation: clips by name with speed, time and length; playing one moves its time on with the frames, sets the values its clip animates and sends the clip's events.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string clipName { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				// An unknown name gets a new empty state here, so the indexer never gives null,
				// unlike Unity, which returns null for a name it has no clip for.
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		/// <summary>
		/// Returns true for any name, even one without a clip. Unity's Play returns false when the
		/// animation cannot be played.
		/// </summary>
		public bool Play(string animation)
		{
			foreach (AnimationState o in states.Values) o.enabled = false;
			AnimationState s = this[animation];
			s.enabled = true;
			clipName = clipName ?? animation;
			return true;
		}
		public void Rewind(string name) { this[name].time = 0f; }
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
		/// <summary>Adds a clip under a name: playing that name runs the clip's length and sends its events.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			s.clip = clip;
			s.length = clip.length;
			s.wrapMode = clip.wrapMode;
		}
		void Update()
		{
			foreach (AnimationState s in states.Values.Where(s => s.enabled).ToList())
			{
				float before = s.time;
				s.time += Time.deltaTime * s.speed;
				if (s.wrapMode != WrapMode.Loop && (s.time > s.length || s.time < 0f)) { s.enabled = false; s.time = Mathf.Clamp(s.time, 0f, s.length); }
				if (s.clip == null) continue;
				s.clip.Sample(gameObject, s.time);
				foreach (AnimationEvent e in s.clip.events.ToList())
					if (s.speed >= 0f ? before < e.time && e.time <= s.time : s.time <= e.time && e.time < before) gameObject.SendMessage(e.functionName);
			}
		}
	}

	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }
	public enum AnimatorCullingMode { AlwaysAnimate = 0 }

	/// <summary>Mecanim's animator: parameters by name.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public bool applyRootMotion { get; set; }
		public bool animatePhysics { get; set; }
		public Avatar avatar { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		/// <summary>
		/// Any name is stored and read back. Unity's Animator keeps only the parameters its
		/// controller defines and warns about others.
		/// </summary>
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	/// <summary>The camera, with a simple perspective projection for the screen and viewport conversions.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null && g.GetComponent<Camera>().enabled);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		public static Camera mainCamera { get { return main; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			if (orthographic)
				return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			return new Vector3(local.x / (z * h * aspect) * 0.5f + 0.5f, local.y / (z * h) * 0.5f + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			if (orthographic)
				return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z));
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * position.z * h * aspect, (position.y - 0.5f) * 2f * position.z * h, position.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { Vector3 v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			Vector3 origin = orthographic ? ViewportToWorldPoint(new Vector3(position.x, position.y, 0f)) : transform.position;
			return new Ray(origin, orthographic ? transform.forward : far - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
