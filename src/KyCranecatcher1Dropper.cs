/*
 * A sprite that falls, bounces once and settles. Awake makes sure a plane mesh and an
 * alpha-blended material exist. Start applies Target as the texture and scales the quad to the
 * texture's pixel size. OnStartDrop begins a three-phase movement driven by DeltaTime.
 */
using UnityEngine;

public class KyCranecatcher1Dropper : KyScriptObject {

	private KyStateManager mState = new KyStateManager ();

	/// <summary>
	/// Target, Bottom and BounceTop are set by the creator before Start runs. A null Target hides
	/// the renderer.
	/// </summary>
	public Texture Target;
	public float Bottom;
	public float BounceTop;

	protected void Awake () {
		MeshFilter filter = this.GetComponent<MeshFilter> ();
		if (filter == null) {
			filter = this.gameObject.AddComponent<MeshFilter> ();
			Mesh mesh = (Mesh)Resources.Load ("GameMeshes/SimplePlane");
			filter.sharedMesh = mesh;
		}
		if (this.renderer == null) {
			this.gameObject.AddComponent<MeshRenderer> ();
			this.renderer.material = new Material (Shader.Find ("Particles/Alpha Blended"));
		}

		if (this.renderer.material == null) {
			this.renderer.material = new Material (Shader.Find ("Particles/Alpha Blended"));
		}
	}

	protected override void Start () {
		base.Start();

		this.renderer.material.mainTexture = this.Target;

		if (this.Target != null) {
			this.renderer.enabled = true;
			// Scaling by width and height makes one unit of the plane equal one texture pixel.
			this.transform.localScale = new Vector3 (this.Target.width, this.Target.height, 1);
		} else {
			this.renderer.enabled = false;
		}
	}

	protected override void UpdateCore () {
		this.mState.Execute ();
	}

	/// <summary>
	/// Phase 0 falls at 300 units/s to Bottom and plays se_drop; phase 1 rises at 100 units/s to
	/// BounceTop; phase 2 falls at 100 units/s back to Bottom. After that, Sequence 3 does nothing.
	/// Example: from y 350 down to -25 is 375 units, about 1.25 s, and the 25-unit bounce takes
	/// about 0.25 s each way. A phase can overshoot its target by up to one frame's step.
	/// </summary>
	private int StateStartDrop () {
		if (this.mState.Sequence == 0) {
			if(this.transform.localPosition.y > this.Bottom) {
				this.transform.Translate(new Vector3(0, -300, 0) * this.DeltaTime);
			} else {
				KyAudioManager.Instance.PlayOneShot("se_drop");
				this.mState.Sequence ++;
			}
		} else if (this.mState.Sequence == 1) {
			if(this.transform.localPosition.y < this.BounceTop) {
				this.transform.Translate(new Vector3(0, 100, 0) * this.DeltaTime);
			} else {
				this.mState.Sequence ++;
			}
		} else if (this.mState.Sequence == 2) {
			if(this.transform.localPosition.y > this.Bottom) {
				this.transform.Translate(new Vector3(0, -100, 0) * this.DeltaTime);
			} else {
				this.mState.Sequence ++;
			}
		}


		return 0;
	}

	public void OnStartDrop () {
		this.mState.ChangeState (this.StateStartDrop);
	}

}
