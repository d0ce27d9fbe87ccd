// Stand-in for the Unity engine (not Unity's code): renderers, meshes, materials, textures, the camera,
// GUI and gizmos. Nothing is drawn; the state a script reads back is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool mOwnMaterial;

		/// <summary>As in Unity, the first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!mOwnMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
				mOwnMaterial = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; mOwnMaterial = true; }
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		/// <summary>World bounds of the mesh (a unit quad when the mesh has no vertices), scaled and moved with the object.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Vector3 lo = new Vector3(-0.5f, -0.5f, 0), hi = new Vector3(0.5f, 0.5f, 0);
				if (mf != null && mf.sharedMesh != null && mf.sharedMesh.vertices != null && mf.sharedMesh.vertices.Length > 0)
				{
					lo = hi = mf.sharedMesh.vertices[0];
					foreach (Vector3 v in mf.sharedMesh.vertices)
					{
						lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
						hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
					}
				}
				// as in Unity, the box encloses all eight corners of the mesh's box after the transform
				Vector3 min = transform.TransformPoint(lo), max = min;
				for (int i = 1; i < 8; i++)
				{
					Vector3 c = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
					min = new Vector3(Math.Min(min.x, c.x), Math.Min(min.y, c.y), Math.Min(min.z, c.z));
					max = new Vector3(Math.Max(max.x, c.x), Math.Max(max.y, c.y), Math.Max(max.z, c.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }

		public void Clear()
		{
			vertices = null;
			uv = null;
			triangles = null;
			colors = null;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		/// <summary>For the prefab reader: a material named in a prefab starts as one made with new.</summary>
		Material() : this((Shader)null) { }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			mColors = new Dictionary<string, Color>(source.mColors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Color GetColor(string propertyName)
		{
			Color c;
			return mColors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width = 320;
		public static int height = 480;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 240;

		/// <summary>The first live camera tagged MainCamera; one is made when the scene has none.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null) return cam;
				}
				GameObject made = new GameObject("Main Camera");
				made.tag = "MainCamera";
				return made.AddComponent<Camera>();
			}
		}

		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
		}
	}

	public static class GUI
	{
		internal static string sTyped;

		public static bool enabled = true;

		/// <summary>Returns what the host typed this frame, else the text as it was.</summary>
		public static string TextField(Rect position, string text) { return sTyped ?? text; }

		public static string TextArea(Rect position, string text, int maxLength)
		{
			string t = sTyped ?? text;
			return t.Length > maxLength ? t.Substring(0, maxLength) : t;
		}

		/// <summary>True in the frame a touch is lifted inside the rectangle (GUI space: origin at the top left).</summary>
		public static bool Button(Rect position, string text)
		{
			Vector3 m = Input.mousePosition;
			return enabled && Input.GetMouseButtonUp(0) && position.Contains(new Vector3(m.x, Screen.height - m.y, 0));
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
