// Engine stand-in: the game's scripts are built for the Unity engine, which is not rebuilt here. This
// file holds only the engine members that src/ and the host's part (example, tests) use, each doing
// a small part of the real work: scenes and frames, transforms, box-collider raycasts and overlaps,
// timers, input and GUI clicks. Nothing is rendered; Graphics.Blit only records what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the engine: the scene list, the scene builder, loading and one frame.
	/// </summary>
	public static class Engine
	{
		public static string[] scenes = { };
		public static Action<int> buildScene;
		public static readonly List<GameObject> objects = new List<GameObject>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void Load(int index)
		{
			foreach (GameObject g in objects.ToList())
				g.Remove();
			touching.Clear();
			Application.pendingLevel = -1;
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index];
			buildScene?.Invoke(index);
		}

		public static void Frame(float seconds = 1 / 60f)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && b.started))
				Send(b, "Update");
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
				foreach (var call in b.invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
				{
					b.invokes.Remove(call);
					Send(b, call.name);
				}
			// Bodies move once per frame, after Update and invokes, and with no gravity. Unity
			// steps physics at a fixed interval before Update and pulls bodies down unless
			// useGravity is off.
			foreach (Rigidbody r in Live<Rigidbody>())
				r.transform.position += r.velocity * Time.deltaTime;
			Contacts();
			foreach (Camera c in Live<Camera>().Where(c => c.enabled))
				Message(c.gameObject, "OnRenderImage", new RenderTexture(), c.targetTexture);
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled))
				Send(b, "OnGUI");
			foreach (GameObject g in objects.Where(g => g.destroyAt <= Time.time).ToList())
				g.Remove();
			Input.touches.Clear();
			Input.keysDown.Clear();
			Input.click = null;
			if (Application.pendingLevel >= 0)
				Load(Application.pendingLevel);
		}

		/// <summary>Components of active objects, read lazily so changes earlier in the frame count.</summary>
		internal static IEnumerable<T> Live<T>() =>
			objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<T>();

		static void Send(Component c, string method, params object[] args) =>
			c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

		static void Message(GameObject g, string method, params object[] args)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
				Send(b, method, args);
		}

		/// <summary>Boxes that begin to overlap this frame tell both sides: a trigger if either is one.</summary>
		static void Contacts()
		{
			// Any overlapping pair gets the message, even with no Rigidbody on either side, and no
			// Stay or Exit message is ever sent. Unity needs a Rigidbody on one side for collision
			// and trigger messages.
			List<Collider> all = Live<Collider>().ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					N.Vector3 low = N.Vector3.Max(a.min, b.min), high = N.Vector3.Min(a.max, b.max);
					if (low.X >= high.X || low.Y >= high.Y || low.Z >= high.Z)
						continue;
					now.Add((a, b));
					if (touching.Contains((a, b)))
						continue;
					if (a.isTrigger || b.isTrigger)
					{
						Message(a.gameObject, "OnTriggerEnter", b);
						Message(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Vector3 point = (low + high) / 2;
						Message(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = new[] { new ContactPoint { point = point } } });
						Message(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = new[] { new ContactPoint { point = point } } });
					}
				}
			touching = now;
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;
		internal float destroyAt = float.MaxValue;

		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		/// <summary>Copies a game object with its children and components, placed as given.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Copy(null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>Removes the object at the end of the frame the delay runs out in; the earliest time set wins.</summary>
		public static void Destroy(Object obj, float t = 0) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();
		public Transform transform { get; }
		public GameObject gameObject => this;
		public Animation animation => GetComponent<Animation>();
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		/// <summary>
		/// Awake and OnEnable are never called, unlike Unity, which calls them at once when a
		/// component is added to an active object.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Components on inactive children are included here. Unity's default for this call leaves
		/// them out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() =>
			components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

		/// <summary>
		/// Any tag string is accepted, unlike Unity, which throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		internal GameObject Copy(Transform parent)
		{
			GameObject g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			g.transform.parent = parent;
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.components.AddRange(components.Select(c => c.Copy(g)));
			foreach (Transform child in transform.children)
				child.gameObject.Copy(g.transform);
			return g;
		}

		internal void Remove()
		{
			destroyed = true;
			Engine.objects.Remove(this);
			components.ForEach(c => c.destroyed = true);
			transform.parent?.children.Remove(transform);
			transform.children.ToList().ForEach(c => c.gameObject.Remove());
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Animation animation => gameObject.animation;
		public AudioSource audio => GetComponent<AudioSource>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component Copy(GameObject to)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = to;
			if (c is MonoBehaviour b)
			{
				b.started = false;
				b.invokes = new List<(string name, float time)>();
			}
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<(string name, float time)> invokes = new List<(string name, float time)>();

		public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));
		public bool IsInvoking(string methodName) => invokes.Any(i => i.name == methodName);
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);
		public static void print(object message) => Debug.Log(message);
	}

	/// <summary>Keeps its place relative to its parent, so a child follows the parent.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		public Vector3 forward => rotation * Vector3.forward;
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Transform GetChild(int index) => children[index];
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public float magnitude => ((N.Vector3)this).Length();
		public Vector3 normalized => magnitude > 0 ? this / magnitude : this;

		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			return d.magnitude <= maxDistanceDelta ? target : current + d / d.magnitude * maxDistanceDelta;
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	/// <summary>Angles in degrees, applied z, then x, then y, as the engine does.</summary>
	public struct Quaternion
	{
		N.Quaternion q;
		Quaternion(N.Quaternion q) { this.q = q; }
		const float Deg = MathF.PI / 180;

		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		public static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
		public static Quaternion Inverse(Quaternion r) => new Quaternion(N.Quaternion.Inverse(r.q));
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);

		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			return Euler(-MathF.Asin(f.y) / Deg, MathF.Atan2(f.x, f.z) / Deg, 0);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			N.Vector3 axis = N.Vector3.Cross(fromDirection, toDirection);
			float cos = Math.Clamp(N.Vector3.Dot(fromDirection.normalized, toDirection.normalized), -1, 1);
			if (axis.Length() < 1e-6f)
				axis = N.Vector3.Cross(fromDirection, Math.Abs(fromDirection.x) < 0.9f ? N.Vector3.UnitX : N.Vector3.UnitY);
			return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), MathF.Acos(cos)));
		}

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * Vector3.forward;
				float x = -MathF.Asin(Math.Clamp(f.y, -1, 1)) / Deg, y = MathF.Atan2(f.x, f.z) / Deg;
				Vector3 r = Inverse(Euler(x, y, 0)) * (this * new Vector3(1, 0, 0));
				return new Vector3((x + 360) % 360, (y + 360) % 360, (MathF.Atan2(r.y, r.x) / Deg + 360) % 360);
			}
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }
		public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
	}

	public struct Color
	{
		public float r, g, b, a;
		public static Color red => new Color { r = 1, a = 1 };
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1280 by 720, while Unity reports the real screen.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Stationary, Ended }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The host sets these for the next frame; they are cleared after it.</summary>
	public static class Input
	{
		public static List<Touch> touches = new List<Touch>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		/// <summary>One click in GUI coordinates (top-left origin); the first button under it takes it.</summary>
		public static Vector2? click;

		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public class Texture : Object { }
	public class GUIStyle { }

	public class GUISkin
	{
		public GUIStyle[] customStyles;
	}

	/// <summary>Keeps what was drawn this frame (textures, and buttons by style) so a run can read the screen.</summary>
	public static class GUI
	{
		public static GUISkin skin;
		public static List<(Rect rect, object item)> drawn = new List<(Rect rect, object item)>();

		public static void DrawTexture(Rect position, Texture image) => drawn.Add((position, image));

		public static bool Button(Rect position, string text, GUIStyle style = null)
		{
			drawn.Add((position, style));
			if (Input.click is Vector2 click && position.Contains(click))
			{
				Input.click = null;
				return true;
			}
			return false;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		internal static int pendingLevel = -1;

		/// <summary>The scene changes at the end of the frame.</summary>
		public static void LoadLevel(int index) => pendingLevel = index;
		/// <summary>
		/// This only logs, whereas Unity opens the address.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";
		public static void SetString(string key, string value) => values[key] = value;
		/// <summary>
		/// Values live in memory for the process only, and Save does nothing, unlike Unity, which
		/// writes them to disk.
		/// </summary>
		public static void Save() { }
	}

	public enum AndroidActivityIndicatorStyle { Large }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) => Debug.Log("activity indicator style " + style);
		public static void StartActivityIndicator() => Debug.Log("activity indicator started");
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		/// <summary>
		/// This draws nothing; Unity shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public class Collider : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;
		/// <summary>
		/// Bounds ignore rotation, scale and the collider's centre, unlike Unity's box collider,
		/// which turns and scales with its transform.
		/// </summary>
		internal Vector3 min => transform.position - size / 2;
		internal Vector3 max => transform.position + size / 2;
	}

	public class BoxCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		/// <summary>The nearest active box the ray enters within maxDistance; a box the ray starts in is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float nearest = maxDistance;
			bool found = false;
			foreach (Collider c in Engine.Live<Collider>())
			{
				float enter = 0, exit = maxDistance;
				Vector3 normal = default, low = c.min, high = c.max;
				for (int i = 0; i < 3 && enter <= exit; i++)
				{
					if (Math.Abs(d[i]) < 1e-6f)
					{
						if (origin[i] < low[i] || origin[i] > high[i])
							exit = -1;
						continue;
					}
					float near = ((d[i] > 0 ? low[i] : high[i]) - origin[i]) / d[i];
					float far = ((d[i] > 0 ? high[i] : low[i]) - origin[i]) / d[i];
					if (near > enter)
					{
						enter = near;
						normal = new Vector3(i == 0 ? -Math.Sign(d.x) : 0, i == 1 ? -Math.Sign(d.y) : 0, i == 2 ? -Math.Sign(d.z) : 0);
					}
					exit = Math.Min(exit, far);
				}
				if (enter <= exit && normal.magnitude > 0 && (!found || enter < nearest))
				{
					nearest = enter;
					found = true;
					hitInfo = new RaycastHit { point = origin + d * enter, normal = normal, collider = c };
				}
			}
			return found;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>One 0.02 s physics step of the force on a unit mass.</summary>
		const float Step = 0.02f;

		public void AddForce(Vector3 force) => velocity += force * Step;

		/// <summary>Pushes away from the point, weaker with distance and not at all past the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude <= explosionRadius)
				velocity += away.normalized * explosionForce * (1 - away.magnitude / explosionRadius) * Step;
		}
	}

	public class AnimationClip : Object { }
	public class AudioClip : Object { }
	public enum PlayMode { StopSameLayer, StopAll }

	public class AnimationState
	{
		public int layer;
		public float speed = 1;
		internal bool playing;
	}

	/// <summary>States are made on first use; a clip plays until another stops it.</summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>
		/// An unknown name makes a new state here. Unity returns null for a clip the component does
		/// not have.
		/// </summary>
		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : states[name] = new AnimationState();
		public bool IsPlaying(string name) => this[name].playing;
		public void Play(string animation) => CrossFade(animation, 0, PlayMode.StopSameLayer);

		/// <summary>
		/// fadeLength is ignored and the switch is instant, unlike Unity, which fades over that
		/// time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			foreach (AnimationState s in states.Values)
				if (mode == PlayMode.StopAll || s.layer == this[animation].layer)
					s.playing = false;
			this[animation].playing = true;
		}
	}

	public class AudioSource : Behaviour
	{
		public List<AudioClip> played = new List<AudioClip>();
		public static List<AudioClip> playedAtPoint = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) => played.Add(clip);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => playedAtPoint.Add(clip);
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class ParticleEmitter : Component
	{
		public int emitted;
		public void Emit() => emitted++;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	/// <summary>Each enabled camera hands its image and its target to OnRenderImage every frame.</summary>
	public class Camera : Behaviour
	{
		public RenderTexture targetTexture = new RenderTexture();
		public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Dictionary<string, object> values = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
	}

	/// <summary>Renderer stand-in: a texture keeps what was last drawn into it and through which material.</summary>
	public class RenderTexture : Texture
	{
		public RenderTexture source;
		public Material material;
	}

	public static class Graphics
	{
		public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
		{
			dest.source = source;
			dest.material = mat;
		}
	}

	public class ExecuteInEditMode : Attribute { }

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
