// Stand-in for the game engine's object model (UnityEngine): objects, components, transforms and
// behaviours with coroutines and Invoke, driven by Engine (Engine.cs). Only what the scripts and
// the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		internal virtual bool IsDead() { return _destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.IsDead();
			bool bNull = ReferenceEquals(b, null) || b.IsDead();
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other && this == other; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>The object itself, or the object a component is on.</summary>
		static GameObject Holder(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

		public static Object Instantiate(Object original)
		{
			GameObject source = Holder(original);
			return Engine.Clone(source, original, source.transform.position, source.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(Holder(original), original, position, rotation);
		}

		public static void Destroy(Object obj) { Engine.DestroyNow(obj); }
		public static void Destroy(Object obj, float t) { Engine.DestroyLater(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			Holder(target)._keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (c is T t)
							return t;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _keep;
		public Transform transform;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			if (!prefab)
				Engine.Register(this);
		}

		public bool active { get { return activeInHierarchy; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			_activeSelf = value;
			if (value)
				Engine.AwakeAll();
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			_components.Add(c);
		}

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				// UI objects swap their plain transform for a rect transform.
				RectTransform rect = new RectTransform();
				rect.gameObject = this;
				rect.parent = transform.parent;
				rect.localPosition = transform.localPosition;
				_components[_components.IndexOf(transform)] = rect;
				transform = rect;
				return rect;
			}
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (c is MonoBehaviour)
				Engine.AwakeAll();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
				if (c is T t)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in _components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
				Engine.Call(b, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
		}

		internal override bool IsDead() { return _destroyed || (!ReferenceEquals(gameObject, null) && gameObject._destroyed); }
		internal Component CloneRaw() { return (Component)MemberwiseClone(); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal bool Stopped;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException("routine");
			Coroutine co = new Coroutine { Owner = this, Routine = routine };
			Engine.Coroutines.Add(co);
			// Runs to its first yield at once.
			Engine.Resume(co);
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.Coroutines)
				if (co.Routine == routine)
					co.Stopped = true;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Timers.Add(new Engine.Pending { Owner = this, Method = methodName, Due = Time.time + time });
		}
	}

	public class Transform : Component
	{
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Transform _parent;

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.position + _parent.rotation * _localPosition; }
			set { _localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
		}

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				_parent = value;
				position = p;
				rotation = r;
			}
		}

		/// <summary>Moves in the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
