/*
 * Builds a textured quad at start by adding a mesh filter with the loaded plane mesh and a
 * renderer with a new alpha-blended material, then scales the object to the texture's pixel size
 * or to the clip rectangle.
 */
using UnityEngine;

public class KySprite : MonoBehaviour
{
	public Texture Texture = null;
	public Rect	ClipRect;

	void Start ()
	{
		MeshFilter mf = 
		gameObject.AddComponent<MeshFilter>();

		Mesh mesh = 
		(Mesh)Resources.Load(
				"GameMeshes/SimplePlane");

		mf.sharedMesh = mesh;
		gameObject.AddComponent<MeshRenderer>();
		renderer.material =
		new Material( Shader.Find( "Particles/Alpha Blended" ) );
		if (ClipRect.width != 0 && ClipRect.height != 0)
		{
			// Rect y counts from the top and texture offset from the bottom: a 256-high texture
			// clipped at yMin 16, height 32 gives offset (256−16−32)/256 = 0.8125.
			renderer.material.mainTextureOffset =
				new Vector2(ClipRect.xMin / Texture.width,
							(Texture.height - ClipRect.yMin - ClipRect.height)
							/ Texture.height);
			renderer.material.mainTextureScale =
				new Vector2(ClipRect.width / Texture.width,
							ClipRect.height / Texture.height);

			transform.localScale = new Vector3(ClipRect.width,
												ClipRect.height,
												1);
		}
		else
		{
			transform.localScale = new Vector3(Texture.width,
												Texture.height,
												1);
		}
		renderer.material.mainTexture = Texture;
	}
	
	void Update ()
	{
	
	}
}
