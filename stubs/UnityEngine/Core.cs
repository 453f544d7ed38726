// Stand-in of the Unity engine (plain, for running the game without Unity): objects, components, transforms, attributes and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string m_name;
		public virtual string name { get => m_name; set => m_name = value; }

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			var go = original as GameObject ?? ((Component)(Object)original).gameObject;
			var clone = Cloner.Clone(go, parent);
			return original is GameObject ? (T)(Object)clone : (T)(Object)clone.components[go.components.IndexOf((Component)(Object)original)];
		}

		public static void Destroy(Object obj, float t = 0f) => Host.QueueDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub keeps the root of whatever object is passed, whereas Unity honours
			// DontDestroyOnLoad only for a root object and logs a warning otherwise.
			if (go) go.transform.root.gameObject.kept = true;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Host.LiveObjects().SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, kept, prefab;
		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag not defined in the Tag
		/// Manager is set.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is accepted here, while Unity allows only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer;
		public Transform transform { get; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			Host.objects.Add(this);
			foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
				AddComponent(t);
		}
		public GameObject() : this("New Game Object") { }

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool IsPrefab => transform.root.gameObject.prefab;

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was && !value) Host.Deactivated(this);
			else if (activeInHierarchy) Host.Activated(this);
		}

		internal Component Attach(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>
		/// RequireComponent is ignored here; Unity adds the required components along with the
		/// requested one.
		/// </summary>
		public Component AddComponent(Type t)
		{
			var c = Attach(t);
			if (c is MonoBehaviour mb) Host.Added(mb);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in transform.children)
			{
				var found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}
		public bool CompareTag(string t) => tag == t;
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.LiveObjects().Where(g => g.tag == tag).ToArray();
		public static GameObject Find(string name) => Host.LiveObjects().FirstOrDefault(g => g.name == name);

		internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Tree()));
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public bool CompareTag(string t) => gameObject.CompareTag(t);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb) Host.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
	}

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public Transform root => m_parent == null ? this : m_parent.root;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			m_parent?.children.Remove(this);
			m_parent = p;
			p?.children.Add(this);
			if (worldPositionStays) SetPositionAndRotation(pos, rot);
		}

		public Vector3 position
		{
			get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
			set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
		public Vector3 TransformVector(Vector3 v)
		{
			v = localRotation * Vector3.Scale(localScale, v);
			return m_parent == null ? v : m_parent.TransformVector(v);
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			var l = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_parent == null ? l : m_parent.TransformPoint(l);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// Simply the x and y of localPosition here, whereas Unity measures anchoredPosition from
		/// the anchor reference point, so the two agree only for some anchor and pivot setups.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}

	public class ScriptableObject : Object { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports 1 second unless this field is set; in Unity length is read-only and
		/// comes from the clip's audio data.
		/// </summary>
		public float length = 1f;
	}

	public class Texture : Object { }
	public class Sprite : Object { }
	public class Material : Object
	{
		public Texture mainTexture;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	// Instantiate: copies a tree with its serialized fields, as Unity's serializer would; references inside the tree point at the clones.
	static class Cloner
	{
		public static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject clone;
			Host.suppress++;
			try
			{
				clone = CloneTree(original, map, pairs);
				clone.name = original.name + "(Clone)";
				clone.transform.SetParent(parent, false);
				foreach (var (from, to) in pairs)
					CopyFields(from, to, map);
			}
			finally { Host.suppress--; }
			Host.FlushPending();
			return clone;
		}

		static GameObject CloneTree(GameObject o, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(o.name, o.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = o.tag, layer = o.layer, active = o.active };
			map[o] = g;
			map[o.transform] = g.transform;
			pairs.Add((o.transform, g.transform));
			foreach (var c in o.components.Skip(1))
			{
				var n = g.AddComponent(c.GetType());
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in o.transform)
				CloneTree(child.gameObject, map, pairs).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Copy(f.GetValue(from), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Delegate _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
					return arr;
				case IList list:
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in list) copy.Add(Copy(item, map));
					return copy;
			}
			var type = v.GetType();
			// A class without [Serializable] keeps the original's reference in the clone here.
			// Unity does not serialize such a field, so its clone gets the value the field's
			// initializer gives.
			if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
			var instance = Activator.CreateInstance(type, true);
			CopyFields(v, instance, map);
			return instance;
		}
	}
}
