// Stand-in for the Unity engine (not Unity's code): Resources.Load from a folder the host names,
// Instantiate's deep copy, and PlayerPrefs kept in a file.
// Prefabs in the folder are plain JSON, the stand-in's own form of a prefab:
//   {"name": "a", "tag": "KyObject", "active": true, "position": [x, y, z], "rotation": [x, y, z], "scale": [x, y, z],
//    "components": [{"type": "ClassName", "Field": value, ...}], "children": [ ...objects... ]}
// A field value is a number, bool, string, enum name, an array for a vector, colour or rect, a list,
// {"ref": "child/path"} for an object or component inside the prefab, {"asset": "path"} for another asset,
// or {"type": "ClassName", ...} for a plain object. Missing art is a blank placeholder of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The folder the assets are read from; set by the host.</summary>
		public static string Folder;
		static Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (sLoaded.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			string file = Folder == null ? null : Path.Combine(Folder, path + ".json");
			if (file != null && File.Exists(file) && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
				asset = Prefabs.Read(file);
			else
				asset = Placeholder(path, systemTypeInstance);
			if (asset != null) sLoaded[path] = asset;
			return asset;
		}

		/// <summary>A blank asset of an art type, named after the path; an untyped load guesses the type from the art folder.</summary>
		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object))
				type = path.StartsWith("GameTextures/") ? typeof(Texture) : path.StartsWith("GameMeshes/") ? typeof(Mesh) : null;
			if (type != typeof(Texture) && type != typeof(Mesh) && type != typeof(AudioClip)) return null;
			Object o = (Object)Activator.CreateInstance(type);
			o.name = path.Substring(path.LastIndexOf('/') + 1);
			Texture tex = o as Texture;
			if (tex != null) { tex.width = 64; tex.height = 64; }
			return o;
		}

		/// <summary>Forgets the loaded assets (a new host folder, or a new test).</summary>
		public static void Clear() { sLoaded.Clear(); }
	}

	static class Prefabs
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Copies a hierarchy with its components' fields; references inside it point at the copies.</summary>
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (copy.activeInHierarchy) Engine.ActiveChanged(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.mActiveSelf = source.mActiveSelf;
			Transform t = go.transform;
			if (parent != null)
			{
				t.parent = parent;
				// a fresh parent set keeps world values; the copy keeps the source's local values instead
			}
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || !c.Alive) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.mGameObject = go;
				go.mComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.Children.ToArray())
				if (child.gameObject.Alive) CopyTree(child.gameObject, t, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.IsLiteral) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Object).Assembly;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(target, Remap(f.GetValue(source), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---- reading the JSON form ----

		internal static GameObject Read(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				List<Action> refs = new List<Action>();
				GameObject root = ReadObject(doc.RootElement, null, refs, null);
				foreach (Action resolve in refs) resolve();
				Engine.MakeAsset(root);
				return root;
			}
		}

		static GameObject ReadObject(JsonElement e, Transform parent, List<Action> refs, GameObject root)
		{
			GameObject go = new GameObject(Str(e, "name") ?? "GameObject");
			Engine.MakeAsset(go);
			if (root == null) root = go;
			if (parent != null)
			{
				go.transform.parent = parent;
				// a fresh parent set keeps world values; a prefab's values are local ones, none given meaning none
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = new Vector3(1, 1, 1);
			}
			go.tag = Str(e, "tag") ?? go.tag;
			JsonElement v;
			if (e.TryGetProperty("active", out v)) go.mActiveSelf = v.GetBoolean();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3), refs, root, null);
			if (e.TryGetProperty("rotation", out v))
			{
				Vector3 r = (Vector3)Value(v, typeof(Vector3), refs, root, null);
				go.transform.localRotation = Quaternion.Euler(r.x, r.y, r.z);
			}
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3), refs, root, null);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray())
				{
					Component c = go.AddComponent(FindType(Str(ce, "type")));
					Fill(c, ce, refs, root);
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) ReadObject(child, go.transform, refs, root);
			return go;
		}

		static void Fill(object target, JsonElement e, List<Action> refs, GameObject root)
		{
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type") continue;
				FieldInfo f = null;
				for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
					f = t.GetField(p.Name, Fields | BindingFlags.DeclaredOnly);
				if (f == null) throw new FormatException("no field " + p.Name + " on " + target.GetType().Name);
				object value = Value(p.Value, f.FieldType, refs, root, x => f.SetValue(target, x));
				if (value != null || !f.FieldType.IsValueType) f.SetValue(target, value);
			}
		}

		/// <summary>Converts a JSON value to the field's type; a reference inside the prefab is set later through assign.</summary>
		static object Value(JsonElement e, Type type, List<Action> refs, GameObject root, Action<object> assign)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (e.ValueKind == JsonValueKind.Object)
			{
				JsonElement v;
				if (e.TryGetProperty("ref", out v))
				{
					string path = v.GetString();
					refs.Add(() =>
					{
						Transform t = path == "" ? root.transform : root.transform.Find(path);
						if (t == null) throw new FormatException("no object " + path + " in prefab " + root.name);
						assign(type == typeof(GameObject) || type == typeof(Object) ? (object)t.gameObject : type == typeof(Transform) ? t : t.gameObject.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType));
					});
					return null;
				}
				if (e.TryGetProperty("asset", out v)) return Resources.Load(v.GetString(), type);
				Type pt = FindType(Str(e, "type")) ?? type;
				// a class without a constructor taking nothing (KyVariable) is made blank and filled from the JSON
				object plain = pt.GetConstructor(Fields, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(pt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(pt);
				Fill(plain, e, refs, root);
				return plain;
			}
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (JsonElement item in e.EnumerateArray())
				{
					int index = items.Count;
					items.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
					object x = Value(item, et, refs, root, o => items[index] = o);
					if (x != null) items[index] = x;
				}
				if (!type.IsArray) return items;
				Array array = Array.CreateInstance(et, items.Count);
				items.CopyTo(array, 0);
				// references resolved later land in the list; copy them over once they are in
				refs.Add(() => { for (int i = 0; i < array.Length; i++) array.SetValue(items[i], i); });
				return array;
			}
			if (e.ValueKind == JsonValueKind.Array)
			{
				float[] n = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
				float At(int i) { return i < n.Length ? n[i] : 0; }
				if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
				if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
				if (type == typeof(Color)) return new Color(At(0), At(1), At(2), n.Length > 3 ? n[3] : 1);
				if (type == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
				if (type == typeof(Quaternion)) return Quaternion.Euler(At(0), At(1), At(2));
				throw new FormatException("an array cannot be a " + type.Name);
			}
			if (type.IsEnum) return Enum.Parse(type, e.GetString());
			if (type == typeof(string)) return e.GetString();
			if (type == typeof(bool)) return e.GetBoolean();
			if (type == typeof(object)) return e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.ValueKind == JsonValueKind.Number ? (object)e.GetSingle() : e.GetBoolean();
			return Convert.ChangeType(e.GetDouble(), type);
		}

		static string Str(JsonElement e, string name)
		{
			JsonElement v;
			return e.TryGetProperty(name, out v) ? v.GetString() : null;
		}

		static Type FindType(string name)
		{
			if (name == null) return null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			throw new FormatException("no class " + name);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
					sValues = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return sValues;
			}
		}

		/// <summary>Drops what is in memory, so the next read comes from the file again.</summary>
		internal static void Reload() { sValues = null; }

		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		static string Get(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : null;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
		public static string GetString(string key) { return Get(key) ?? ""; }
	}
}
