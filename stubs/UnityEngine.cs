// Stand-in for the Unity engine: only the members that the game, its UIManager, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's side: the objects in the scene and the frame loop.
	/// </summary>
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// One frame: Start once on each active behaviour, Update on each, then the coroutines that are due.
		/// </summary>
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			// This stub never calls Awake, OnEnable or OnDisable, unlike Unity; a behaviour's
			// first call is Start at the next Frame, and SetActive only flips a flag.
			List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in behaviours)
			{
				if (!b.started && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (MonoBehaviour b in behaviours)
			{
				if (b.gameObject.activeInHierarchy)
					b.Call("Update");
			}
			// Coroutines of a behaviour on an inactive object are skipped and go on once it is
			// active again, unlike Unity, which stops them on deactivation.
			foreach (MonoBehaviour b in behaviours)
				b.RunCoroutines();
			Input.buttonDown = Input.buttonUp = false;
		}

		/// <summary>
		/// Ends the game as a restart would: the scene goes, and PlayerPrefs are read back from their file.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList())
				Object.Destroy(o);
			PlayerPrefs.values = null;
		}

		internal static IEnumerable<T> Holding<T>(Vector2 point, Func<T, Vector2> size) where T : Component
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>())
				.Where(b => Math.Abs(point.x - b.transform.position.x) <= size(b).x / 2 && Math.Abs(point.y - b.transform.position.y) <= size(b).y / 2);
		}
	}

	public class Object
	{
		public string name;

		public static Object Instantiate(Object original)
		{
			return ((GameObject)original).Copy(null);
		}

		/// <summary>
		/// Removal and OnDestroy happen at once here, unlike Unity, which destroys at the end of
		/// the frame; this stub also takes only a GameObject, while Unity destroys components too.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject o = (GameObject)obj;
			o.SetActive(false);
			o.transform.parent = null;
			Remove(o);
		}

		static void Remove(GameObject o)
		{
			Engine.objects.Remove(o);
			foreach (Component c in o.components)
				c.Call("OnDestroy");
			for (int i = 0; i < o.transform.childCount; i++)
				Remove(o.transform.GetChild(i).gameObject);
		}
	}

	public class GameObject : Object
	{
		/// <summary>
		/// Any string can be set as a tag in this stub, unlike Unity, which throws for a tag the
		/// project does not define.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// A name holding '/' is matched whole here, unlike Unity, which reads it as a path.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToList())
				c.Call(methodName, value);
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
			copy.tag = tag;
			copy.active = active;
			// Components are copied shallowly, so a clone keeps its original's started flag and
			// shares its coroutine list, unlike Unity, which gives each clone its own Awake and
			// Start.
			foreach (Component c in components.Where(c => !(c is Transform)))
				copy.components.Add(c.CopyTo(copy));
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.parent = parent;
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).gameObject.Copy(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName, object value = null)
		{
			gameObject.SendMessage(methodName, value);
		}

		internal void Call(string methodName, object value = null)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
		}

		internal Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		Transform parentTransform;
		List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string name)
		{
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal float due;
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			coroutines.Clear();
		}

		internal void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.due <= Time.time && coroutines.Contains(c))
					Step(c);
			}
		}

		void Step(Coroutine c)
		{
			if (!c.routine.MoveNext())
			{
				coroutines.Remove(c);
				return;
			}
			// Only WaitForSeconds sets a delay here; a yielded coroutine or enumerator waits one
			// frame, unlike Unity, which waits until it finishes.
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.due = Time.time + (wait == null ? Time.deltaTime : wait.seconds);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step that adds up exactly, so a wait of whole seconds ends on its frame.
		/// </summary>
		public static readonly float deltaTime = 1f / 64;
		public static float time;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool buttonDown, buttonUp;

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && buttonDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && buttonUp;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
	}

	public static class Mathf
	{
		public static float Max(float a, float b)
		{
			return Math.Max(a, b);
		}

		public static float Min(float a, float b)
		{
			return Math.Min(a, b);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0, 1);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	/// <summary>
	/// Screen units are world units here, and a ray runs along +z.
	/// </summary>
	public class Camera : Component
	{
		public float depth;

		public static Camera main
		{
			get
			{
				GameObject o = GameObject.FindWithTag("MainCamera");
				return o == null ? null : o.GetComponent<Camera>();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(position, new Vector3(0, 0, 1));
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 size;
	}

	public class BoxCollider2D : Component
	{
		public Vector2 size;
	}

	public struct RaycastHit
	{
		public BoxCollider collider;
	}

	public struct RaycastHit2D
	{
		public BoxCollider2D collider;
	}

	public static class Physics
	{
		/// <summary>
		/// Hits the nearest (smallest z) active box that holds the ray's x and y.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit { collider = Engine.Holding<BoxCollider>(ray.origin, b => b.size).OrderBy(b => b.transform.position.z).FirstOrDefault() };
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D { collider = Engine.Holding<BoxCollider2D>(origin, b => b.size).FirstOrDefault() };
		}
	}

	public class LineRenderer : Component
	{
		public List<Vector3> points = new List<Vector3>();
		public Color startColor, endColor;
		public float startWidth, endWidth;

		public void SetVertexCount(int count)
		{
			if (points.Count > count)
				points.RemoveRange(count, points.Count - count);
			while (points.Count < count)
				points.Add(new Vector3());
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt in the working folder, read at the first use.
	/// </summary>
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		internal static Dictionary<string, int> values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	public class AudioClip : Object
	{
	}

	/// <summary>
	/// The speakers' stand-in: it prints what it plays.
	/// </summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Console.WriteLine("music " + clip.name);
		}

		public void Stop()
		{
			isPlaying = false;
			Console.WriteLine("music stopped");
		}

		public void PlayOneShot(AudioClip clip)
		{
			Console.WriteLine("sound " + clip.name);
		}
	}

	public class TextMesh : Component
	{
		public int fontSize;
	}
}
