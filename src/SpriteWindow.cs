/*
 * Builds a flat mesh of 4x4 vertices and 3x3 cells sized to WindowSize, where the border rows and
 * columns are CellSize wide and the middle cell stretches, while texture UVs are always split into
 * even thirds. Awake makes sure a renderer and material exist, syncs the texture between the field
 * and the material, then attaches a MeshFilter holding the generated mesh.
 */
using UnityEngine;

/// <summary>
/// Draws a grid mesh, with each cell having a size of CellSize.
/// </summary>
public class SpriteWindow : Sprite
{
	/// <summary>
	/// The texture to be rendered.
	/// </summary>
	public Texture Texture;
	
	/// <summary>
	/// The size of the cells, in world units.
	/// </summary>
	public float CellSize;
	/// <summary>
	/// The size of the window to be drawn, in world units.
	/// </summary>
	public Vector2 WindowSize;
	void Awake ()
	{
		if (renderer == null) {
			gameObject.AddComponent<MeshRenderer> ();
		}

		if (renderer.sharedMaterial == null) {
			renderer.sharedMaterial = new Material (Shader.Find ("Particles/Alpha Blended"));
		}
		
		// A set Texture field overrides the material's texture; otherwise the field is filled from
		// the material, so both agree afterwards.
		if (Texture != null) {
			renderer.sharedMaterial.mainTexture = Texture;
	
		} else {
			Texture = renderer.sharedMaterial.mainTexture;
		}
	
		MeshFilter mf = gameObject.AddComponent<MeshFilter> ();
		Mesh mesh = new Mesh ();
		CreateMesh (mesh);
	
		mf.sharedMesh = mesh;
	}

	/// <summary>
	/// Creates the mesh.
	/// </summary>
	/// <param name='mesh'>
    /// The Mesh to create/modify. This must not be null.
	/// </param>
	private void CreateMesh (Mesh mesh)
	{		
		float width = WindowSize.x;
		float height = WindowSize.y;
		float cellWidth = CellSize;
		float cellHeight = CellSize;

		// Column edges are the outer borders plus one cell in from each side, e.g. width 10 and
		// CellSize 2 give -5, -3, 3, 5; below 2 * CellSize the inner edges pass each other.
		float[] wv = new float[4] {-width / 2, -width / 2 + cellWidth, width / 2 - cellWidth, width / 2};
		float[] hv = new float[4] {-height / 2, -height / 2 + cellHeight, height / 2 - cellHeight, height / 2};
		//x,y,z
		Vector3[] vertice = new Vector3[16];
		Vector2[] uv = new Vector2[16];
		int verticeindex = 0;
		// Vertices go row by row from the bottom, so a vertex index is i + j * 4, with UVs 0, 1/3,
		// 2/3, 1 on each axis.
		for (int j=0; j<4; j++) {
			for (int i=0; i<4; i++) {
				vertice [verticeindex] = new Vector3 (wv [i], hv [j], 0);
				uv [verticeindex] = new Vector2 (i / 3f, j / 3f);
				verticeindex++;
			}
		}
		verticeindex = 0;
		int[] triangles = new int[54];
		for (int j = 0; j < 3; j++) {
			for (int i = 0; i < 3; i++) {
				// From a cell's lower-left vertex, +1 is right, +4 is above and +5 is upper-right,
				// giving two triangles per cell, e.g. cell (1,1) uses 5,6,10 and 5,10,9; 9 cells
				// times 6 fill the 54 indices.
				int firstVertex = i + j * 4;
				triangles [verticeindex] = firstVertex;
				triangles [verticeindex + 1] = firstVertex + 1;
				triangles [verticeindex + 2] = firstVertex + 5;
				triangles [verticeindex + 3] = firstVertex;
				triangles [verticeindex + 4] = firstVertex + 5;
				triangles [verticeindex + 5] = firstVertex + 4;
		
				verticeindex += 6;
			}
		}
		// Clearing first keeps old triangle indices from being checked against the new vertex
		// array.
		mesh.Clear ();
		mesh.vertices = vertice;
		mesh.uv = uv;
		mesh.triangles = triangles;
	
	}
}
