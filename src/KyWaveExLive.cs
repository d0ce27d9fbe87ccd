/*
 * Keeps a row of life icons in step with LiveNumber. Awake builds one icon per possible life, and
 * Start then fills LiveNumber and lays the icons out. After that, Update compares LiveNumber with
 * the last value it saw. On any change it starts the lost-life animation on the icon at the new
 * count.
 */
using UnityEngine;

public class KyWaveExLive : MonoBehaviour {

	public int LiveNumber;
	
	public int MaxLiveNumber = 3;
	public GameObject LivePrefab;
	
	KySpriteAnimation[] mSprites;
	
	/// <summary>
	/// -1 differs from any valid count. UpdateInitialLive overwrites it, so the first Update sees
	/// no change.
	/// </summary>
	int mOldLiveNum = -1;

	void Awake() {
		CreateLiveSprites();
	}

	void Start () {
		LiveNumber = MaxLiveNumber;
		UpdateInitialLive();
	}
	
	public void Update () {
		if (LiveNumber != mOldLiveNum) {
			mOldLiveNum = LiveNumber;
			UpdateLive();
		}
	}

	void CreateLiveSprites() {
		mSprites = new KySpriteAnimation[MaxLiveNumber];
		for (var i=0; i<MaxLiveNumber; i++) {
			GameObject obj = (GameObject)Instantiate(LivePrefab);
			obj.transform.parent = transform;
			obj.layer = gameObject.layer;
			KySpriteAnimation sprite = obj.GetComponent<KySpriteAnimation>();
			mSprites[i] = sprite;
		}
	}
	
	void UpdateInitialLive() {
		mOldLiveNum = LiveNumber;
		for (var i=0; i<LiveNumber; i++) {
			KySpriteAnimation sprite = mSprites[i];
			
			sprite.AnimationIndex = 0;
			
			Vector3 pos = sprite.transform.localPosition;
			// Icons sit 40 units apart, left to right by index.
			pos.x = i * 40;
			pos.y = 0;
			pos.z = 0;
			sprite.transform.localPosition = pos;
		}
	}

	void UpdateLive() {
		// Dropping from 3 to 2 animates mSprites[2], the rightmost icon. A negative count, or one
		// at or above MaxLiveNumber, changes nothing.
		if (0 <= LiveNumber && LiveNumber < MaxLiveNumber) {
			KySpriteAnimation sprite = mSprites[LiveNumber];
			
			sprite.AnimationIndex = 1;
			
			KyStepTranslater translator = sprite.gameObject.AddComponent<KyStepTranslater>();
			translator.DeltaYTable = new int[]{ 0, 10, 20, 30, 40 };
			translator.Interval = 0.12f;
		}
	}
	
}
