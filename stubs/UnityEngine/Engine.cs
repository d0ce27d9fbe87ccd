// Stand-in for the Unity engine (not Unity's code): the frame loop, the scene registry, time and the log.
// Engine.Step is the stand-in's own entry: the host (the Player or a test) calls it once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> sObjects = new List<GameObject>();
		internal static List<Object> PendingDestroys = new List<Object>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		static Dictionary<string, MethodInfo> sMessages = new Dictionary<string, MethodInfo>();

		/// <summary>Every line written through Debug, in order.</summary>
		public static List<string> Log = new List<string>();
		/// <summary>Where log lines are echoed as they come; null keeps them quiet.</summary>
		public static TextWriter LogWriter;

		/// <summary>Destroys every object and clears time, input, the log and the prefs in memory.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sObjects.ToArray()) go.DestroyNow();
			sObjects.Clear();
			PendingDestroys.Clear();
			Coroutines.Clear();
			Log.Clear();
			Time.time = 0;
			Time.deltaTime = 0;
			Input.Reset();
			PlayerPrefs.Reload();
		}

		/// <summary>Runs one frame of dt seconds: Start, Update, coroutines, LateUpdate, OnGUI, then pending destroys.</summary>
		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			List<Component> live = new List<Component>();
			while (true)
			{
				List<MonoBehaviour> starting = new List<MonoBehaviour>();
				foreach (Component c in Live())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.mStarted) starting.Add(mb);
				}
				if (starting.Count == 0) break;
				foreach (MonoBehaviour mb in starting)
				{
					if (mb.mStarted || !IsLive(mb)) continue;
					mb.mStarted = true;
					Call(mb, "Start");
				}
			}
			live.AddRange(Live());
			Run(live, "Update");
			foreach (Coroutine co in Coroutines.ToArray())
			{
				if (!co.Owner.Alive || !co.Owner.gameObject.activeInHierarchy || !StepCoroutine(co)) Coroutines.Remove(co);
			}
			Run(live, "LateUpdate");
			Run(live, "OnGUI");
			while (PendingDestroys.Count > 0)
			{
				Object[] list = PendingDestroys.ToArray();
				PendingDestroys.Clear();
				foreach (Object o in list) o.DestroyNow();
			}
			Input.EndFrame();
		}

		static void Run(List<Component> list, string message)
		{
			foreach (Component c in list)
				if (IsLive(c)) Call(c, message);
		}

		/// <summary>Advances a coroutine to its next yield; false when it has finished.</summary>
		internal static bool StepCoroutine(Coroutine co)
		{
			while (co.Stack.Count > 0)
			{
				IEnumerator top = co.Stack.Peek();
				object current = top.Current;
				WWW www = current as WWW;
				if (www != null && !www.isDone) return true;
				if (!top.MoveNext())
				{
					co.Stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					co.Stack.Push(nested);
					continue;
				}
				return true;
			}
			return false;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return sObjects.ToArray(); }

		/// <summary>The scene's top objects in the order they were made, for the host's listing.</summary>
		public static GameObject[] Roots() { return sObjects.FindAll(go => go.transform.parent == null).ToArray(); }

		static IEnumerable<Component> Live()
		{
			foreach (GameObject go in sObjects.ToArray())
			{
				if (!go.Alive || !go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents.ToArray())
					if (IsLive(c)) yield return c;
			}
		}

		/// <summary>Alive, awake, enabled and on an active object.</summary>
		internal static bool IsLive(Component c)
		{
			Behaviour b = c as Behaviour;
			return c.Alive && c.mAwoken && (b == null || b.enabled) && !c.gameObject.mIsAsset && c.gameObject.activeInHierarchy;
		}

		internal static void Register(GameObject go) { sObjects.Add(go); }
		internal static void Unregister(GameObject go) { sObjects.Remove(go); }

		/// <summary>Takes an object tree out of the scene: it becomes an asset (a prefab) that gets no messages.</summary>
		public static void MakeAsset(GameObject go)
		{
			go.mIsAsset = true;
			sObjects.Remove(go);
			foreach (Transform child in go.transform) MakeAsset(child.gameObject);
		}

		/// <summary>Makes an empty prefab root that is not in the scene.</summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			MakeAsset(go);
			return go;
		}

		internal static void Awaken(Component c)
		{
			if (c.mAwoken) return;
			c.mAwoken = true;
			Call(c, "Awake");
			if (IsLive(c)) Call(c, "OnEnable");
		}

		/// <summary>Sends Awake/OnEnable or OnDisable through a tree whose active state changed.</summary>
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.mIsAsset) return;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (!c.Alive) continue;
				if (nowActive && !c.mAwoken) Awaken(c);
				else if (c.mAwoken && (!(c is Behaviour) || ((Behaviour)c).enabled)) Call(c, nowActive ? "OnEnable" : "OnDisable");
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.mActiveSelf) ActiveChanged(child.gameObject, nowActive);
		}

		/// <summary>Calls a message method (public or not, the most derived one) with no arguments.</summary>
		internal static void Call(Component c, string message)
		{
			Type type = c.GetType();
			string key = type.FullName + ":" + message;
			MethodInfo m;
			if (!sMessages.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				sMessages[key] = m;
			}
			if (m == null) return;
			try
			{
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }

		static void Write(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Engine.Log.Add(line);
			if (Engine.LogWriter != null) Engine.LogWriter.WriteLine(line);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public enum SystemLanguage { English, Japanese, Chinese, Unknown }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>Where PlayerPrefs keeps its file; the host may point it elsewhere.</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "kygame-data");
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
		public static string deviceModel { get { return "PC"; } }
	}
}
