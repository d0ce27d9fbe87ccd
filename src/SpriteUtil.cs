using UnityEngine;

/// <summary>
/// Helpers that build the quads of sprites.
/// </summary>
public static class SpriteUtil
{
	/// <summary>
	/// Makes the object a quad showing the texture at its pixel size.
	/// </summary>
	public static void CreateSpriteFromTexture(GameObject obj, Texture texture)
	{
		SetQuad(obj, new Rect(-texture.width / 2.0f, -texture.height / 2.0f, texture.width, texture.height), Color.white);
		obj.renderer.material.mainTexture = texture;
	}

	/// <summary>
	/// Colours the object: its SpriteSimple when it has one, else its renderer's material.
	/// </summary>
	public static void SetColor(GameObject obj, Color color)
	{
		SpriteSimple simple = obj.GetComponent<SpriteSimple>();
		if (simple != null)
		{
			simple.MainColor = color;
			simple.UpdateAll();
		}
		else if (obj.renderer != null)
		{
			obj.renderer.material.color = color;
		}
	}

	/// <summary>
	/// Sets the colour of every vertex of the object's mesh.
	/// </summary>
	public static void SetVerticesColor(GameObject obj, Color color)
	{
		Mesh mesh = obj.GetComponent<MeshFilter>().sharedMesh;
		Color[] colors = new Color[mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = color;
		}
		mesh.colors = colors;
	}

	/// <summary>
	/// Gives the object a mesh filter and renderer (when it lacks them) and a quad covering rect in one colour.
	/// </summary>
	public static void SetQuad(GameObject obj, Rect rect, Color color)
	{
		MeshFilter mf = obj.GetComponent<MeshFilter>();
		if (mf == null)
		{
			mf = obj.AddComponent<MeshFilter>();
		}
		if (mf.sharedMesh == null)
		{
			mf.sharedMesh = new Mesh();
		}
		if (obj.renderer == null)
		{
			obj.AddComponent<MeshRenderer>();
		}
		if (obj.renderer.sharedMaterial == null)
		{
			obj.renderer.sharedMaterial = new Material(Shader.Find("Particles/Alpha Blended"));
		}
		Mesh mesh = mf.sharedMesh;
		mesh.Clear();
		mesh.vertices = new Vector3[] {
			new Vector3(rect.xMin, rect.yMin, 0), new Vector3(rect.xMax, rect.yMin, 0),
			new Vector3(rect.xMin, rect.yMax, 0), new Vector3(rect.xMax, rect.yMax, 0) };
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		SetVerticesColor(obj, color);
	}
}
