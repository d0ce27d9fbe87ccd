// Stand-in for the Unity engine (not Unity's code): the object model the game's scripts use.
// A destroyed object compares equal to null; Destroy takes effect at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool mDestroyed;
		[NonSerialized] internal bool mDestroyPending;
		[NonSerialized] string mName;

		public virtual string name { get { return mName; } set { mName = value; } }

		internal bool Alive { get { return !mDestroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		/// <summary>
		/// Gives the short class name, as "Cube (GameObject)"; Unity's ToString gives the full one,
		/// as "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.mDestroyPending) return;
			obj.mDestroyPending = true;
			Engine.PendingDestroys.Add(obj);
		}

		internal virtual void DestroyNow() { mDestroyed = true; }

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			if (go != null) return Prefabs.Clone(go);
			Component c = original as Component;
			if (c != null)
			{
				GameObject copy = Prefabs.Clone(c.gameObject);
				return copy.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
			}
			// Here an object that is neither a GameObject nor a Component comes back as a new
			// instance whose only copied value is the name with "(Clone)" added. Unity's
			// Instantiate also copies the original's data, such as a material's colours and
			// texture.
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			o.name = original.name + "(Clone)";
			return o;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && c.Alive) return c;
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> mComponents = new List<Component>();
		[NonSerialized] internal bool mActiveSelf = true;
		[NonSerialized] internal bool mIsAsset;
		[NonSerialized] Transform mTransform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Engine.Register(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.parent)
					if (!t.gameObject.mActiveSelf) return false;
				return true;
			}
		}

		/// <summary>Unity 3's flag: reads and sets the object's own active state.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool before = activeInHierarchy;
			mActiveSelf = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (!mIsAsset && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in mComponents)
				if (c is T && c.Alive) return (T)c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T && c.Alive) list.Add((T)c);
			return list.ToArray();
		}

		/// <summary>Finds an active object by name, or by a path such as "a/b".</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.mTransform.parent != null && parts.Length > 1) continue;
				if (go.name != parts[0] || !go.activeInHierarchy) continue;
				if (parts.Length == 1) return go;
				Transform t = go.mTransform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		/// <summary>Calls every method of that name (public or not) on the object's MonoBehaviours.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || !c.Alive) continue;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = FindReceiver(t, methodName, value);
					if (m == null) continue;
					m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
					received = true;
					break;
				}
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static MethodInfo FindReceiver(Type t, string methodName, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				if (ps.Length == 0) none = m;
			}
			return none;
		}

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			foreach (Transform child in mTransform.Children.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in mComponents.ToArray())
				if (!(c is Transform)) c.DestroyNow();
			if (mTransform.parent != null) mTransform.parent.Children.Remove(mTransform);
			mTransform.mDestroyed = true;
			mDestroyed = true;
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject mGameObject;
		[NonSerialized] internal bool mAwoken;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public Renderer renderer { get { return mGameObject.GetComponent<Renderer>(); } }

		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return mGameObject.GetComponents<T>(); }

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (this is Transform)
			{
				mGameObject.DestroyNow();
				return;
			}
			if (mAwoken && Engine.IsLive(this)) Engine.Call(this, "OnDisable");
			if (mAwoken) Engine.Call(this, "OnDestroy");
			mDestroyed = true;
			mGameObject.mComponents.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (mAwoken && mGameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine
	{
		internal Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal MonoBehaviour Owner;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool mStarted;

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Runs the routine up to its first yield now, and the rest frame by frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.Owner = this;
			co.Stack.Push(routine);
			if (Engine.StepCoroutine(co)) Engine.Coroutines.Add(co);
			return co;
		}
	}
}
