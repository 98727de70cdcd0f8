// Stand-in for the Unity engine, which can't be had here: only the members that the plug-in, the
// example and the tests call. The host drives it through Engine: frames, keys and an empty world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// What the host does in place of the engine's player loop
	public static class Engine
	{
		internal static List<GameObject> world = new List<GameObject>();
		internal static HashSet<string> keys = new HashSet<string>();

		// Starts again from an empty world
		public static void Reset ()
		{
			world.Clear();
			keys.Clear();
		}

		public static void Hold (string key, bool down)
		{
			if (down)
				keys.Add(key);
			else
				keys.Remove(key);
		}

		// Each enabled script on an active object gets its Start once, then Update
		public static void Frame (float step)
		{
			Time.deltaTime = step;
			foreach (MonoBehaviour script in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
			{
				if (!script.enabled || !script.gameObject.activeInHierarchy)
					continue;
				if (!script.started)
				{
					script.started = true;
					script.Call("Start");
				}
				script.Call("Update");
			}
		}
	}

	public class Object
	{
		string objectName;

		public virtual string name
		{
			get => objectName;
			set => objectName = value;
		}

		public static implicit operator bool (Object o) => o != null;
		public override string ToString () => $"{name} ({GetType().FullName})";

		// Copies the original's whole GameObject under parent, or at the root, and returns the copy of what was passed
		public static T Instantiate<T> (T original, Transform parent = null) where T : Object
		{
			var component = original as Component;
			GameObject source = component ? component.gameObject : original as GameObject;
			GameObject copy = source.Copy(parent);
			copy.name = source.name + "(Clone)";
			return (T)(component ? copy.components[source.components.IndexOf(component)] : (Object)copy);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		public GameObject (string name, params Type[] types)
		{
			this.name = name;
			Engine.world.Add(this);
			Add(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (Type type in types.Where(t => t != typeof(RectTransform)))
				Add(type);
		}

		public bool activeSelf { get; private set; } = true;
		internal bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
		public Transform transform => (Transform)components[0];
		public Scene scene => new Scene { loaded = Engine.world.Contains(this) };

		public void SetActive (bool value) => activeSelf = value;
		public T AddComponent<T> () where T : Component => (T)Add(typeof(T));
		public T GetComponent<T> () => components.OfType<T>().FirstOrDefault();

		// Scripts get their Awake at once
		Component Add (Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			(component as MonoBehaviour)?.Call("Awake");
			return component;
		}

		internal GameObject Copy (Transform parent)
		{
			var copy = (GameObject)MemberwiseClone();
			Engine.world.Add(copy);
			copy.components = components.Select(c => c.Copy(copy)).ToList();
			copy.transform.parent = parent;
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copy.transform);
			return copy;
		}

		// Active objects only; "A/B/C" is a C whose parent is B whose parent is A
		public static GameObject Find (string path)
		{
			string[] names = path.Split('/');
			foreach (GameObject go in Engine.world)
			{
				Transform tran = go.transform;
				int left = names.Length;
				while (left > 0 && tran && tran.name == names[left - 1])
				{
					tran = tran.parent;
					left--;
				}
				if (left == 0 && go.activeInHierarchy)
					return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T> () => gameObject.GetComponent<T>();

		// The copy on another GameObject keeps this one's values
		internal virtual Component Copy (GameObject to)
		{
			var copy = (Component)MemberwiseClone();
			copy.gameObject = to;
			return copy;
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;

		// Children stay in the order they were added
		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform GetChild (int index) => children[index];

		internal override Component Copy (GameObject to)
		{
			var copy = (Transform)base.Copy(to);
			copy.parentTransform = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Scripts' messages may be private
		internal void Call (string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class Light : Behaviour
	{
		// A new light shines white at intensity 1, as the engine's does
		public float intensity = 1f;
		public float range;
		public LightType type;
		public float innerSpotAngle;
		public float spotAngle;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public LightShadows shadows;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	public enum LightType { Spot, Directional, Point }
	public enum LightShadows { None, Hard, Soft }
	public enum CameraClearFlags { Skybox, SolidColor }

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black => new Color(0f, 0f, 0f, 1f);
		public override string ToString () => $"RGBA({r}, {g}, {b}, {a})";
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor;
		public static Color fogColor;
	}

	public static class Resources
	{
		// Every live object of that type, inactive ones too
		public static Object[] FindObjectsOfTypeAll (Type type) => Engine.world.SelectMany(go => go.components).Where<Object>(type.IsInstanceOfType).ToArray();
		public static T[] FindObjectsOfTypeAll<T> () where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		// True while the host holds the key
		public static bool GetKey (string name) => Engine.keys.Contains(name);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine(message);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal bool loaded;
		public bool IsValid () => loaded;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public Color color;
	}

	public class ScrollRect : Component
	{
	}

	public class Button : Component
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();

		// A copied button keeps the calls set in the editor, not the listeners added in code
		internal override Component Copy (GameObject to)
		{
			var copy = (Button)base.Copy(to);
			copy.onClick = new UnityEvent();
			copy.onClick.m_PersistentCalls.AddRange(onClick.m_PersistentCalls);
			return copy;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public class UnityEvent
	{
		// The calls set in the editor
		public List<UnityAction> m_PersistentCalls = new List<UnityAction>();
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener (UnityAction call) => listeners.Add(call);

		public void Invoke ()
		{
			foreach (UnityAction call in m_PersistentCalls.Concat(listeners).ToList())
				call();
		}
	}
}
