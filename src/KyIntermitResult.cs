/*
 * On start, shows the static Comment as the sprite animation frame, clamped to 0 through 6.
 */
using UnityEngine;

public class KyIntermitResult : MonoBehaviour {
	public static int Comment = 0;
	
	// Use this for initialization
	void Start () {
		KySpriteAnimation anim = GetComponent<KySpriteAnimation>();
		if(anim != null){
			anim.Frame = Mathf.Clamp(Comment, 0, 6);
		}
	}
}
