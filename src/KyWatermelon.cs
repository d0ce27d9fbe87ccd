/*
 * Splits the suika sprite into five pieces on the first hit and makes them bounce. CheckHitCount,
 * CheckHitGround and CheckResult are called from outside, while StateCheckDir runs every frame. A
 * hit landing while no piece is jumping slides pieces 1 and 4 by x1 and pieces 2 and 5 by x2 for
 * 0.4 seconds, for the first four such hits, then jumps all five once. CheckResult maps the two
 * hit counters to result and secret.
 */
using UnityEngine;

public class KyWatermelon : KyScriptObject {

	GameObject mSuika;
	GameObject mSuika1;
	GameObject mSuika2;
	GameObject mSuika3;
	GameObject mSuika4;
	GameObject mSuika5;

	KyJumpTweener mSuika1Jump;
	KyJumpTweener mSuika2Jump;
	KyJumpTweener mSuika3Jump;
	KyJumpTweener mSuika4Jump;
	KyJumpTweener mSuika5Jump;


	int hit_count;
	float  temp_frame;
	bool isHit;

	bool mPlayOneTime;

	KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Horizontal speeds in units per second with opposite signs, so the two outer pairs spread
	/// apart; piece 3 never slides.
	/// </summary>
	int x1 = 200;
	int x2 = -200;

	int HitWMCount;
	int HitGroundCount;

	// Use this for initialization
	protected override void Start() 
	{
		base.Start();

		mSuika =  KyUtil.FindSibling(gameObject, "suika");
		mSuika1 = KyUtil.FindSibling(gameObject, "suika1");
		mSuika2 = KyUtil.FindSibling(gameObject, "suika2");
		mSuika3 = KyUtil.FindSibling(gameObject, "suika3");
		mSuika4 = KyUtil.FindSibling(gameObject, "suika4");
		mSuika5 = KyUtil.FindSibling(gameObject, "suika5");

		mSuika1Jump = mSuika1.AddComponent<KyJumpTweener>();
		mSuika2Jump = mSuika2.AddComponent<KyJumpTweener>();
		mSuika3Jump = mSuika3.AddComponent<KyJumpTweener>();
		mSuika4Jump = mSuika4.AddComponent<KyJumpTweener>();
		mSuika5Jump = mSuika5.AddComponent<KyJumpTweener>();

		mSuika1Jump.JumpTime = 0.2f;	// 跳ねる速さ
		mSuika2Jump.JumpTime = 0.2f;	// 跳ねる速さ
		mSuika3Jump.JumpTime = 0.2f;	// 跳ねる速さ
		mSuika4Jump.JumpTime = 0.2f;	// 跳ねる速さ
		mSuika5Jump.JumpTime = 0.2f;	// 跳ねる速さ

		mSuika1Jump.JumpHeight = 30f;	// 跳ねる高さ
		mSuika2Jump.JumpHeight = 30f;	// 跳ねる高さ
		mSuika3Jump.JumpHeight = 30f;	// 跳ねる高さ
		mSuika4Jump.JumpHeight = 30f;	// 跳ねる高さ
		mSuika5Jump.JumpHeight = 30f;	// 跳ねる高さ

		mState.ChangeState(StateCheckDir);
	}

	// Update is called once per frame
	protected override void UpdateCore() 
	{
		mState.Execute();
	}

	int StateCheckDir(){

		// temp_frame accumulates DeltaTime, and at 0.4 seconds the slide stops and resets.
		// Example: 200 units per second for 0.4 seconds moves each sliding piece about 80 units.
		if(isHit && hit_count <= 3){
			if(temp_frame < 0.4f){
				mSuika1.transform.Translate(new Vector3(x1,0,0) * DeltaTime);
				mSuika2.transform.Translate(new Vector3(x2,0,0) * DeltaTime);

				mSuika4.transform.Translate(new Vector3(x1,0,0) * DeltaTime);
				mSuika5.transform.Translate(new Vector3(x2,0,0) * DeltaTime);

				temp_frame += DeltaTime;
				DebugUtil.Log(" ################## ");

			}else {
				DebugUtil.Log(" #### temp_frame : "+ temp_frame);
				isHit = false;
				temp_frame = 0f;
			}
		}

		// Waits until no piece is still jumping, then starts all five jumps together a single
		// time.
		if (mPlayOneTime) {
			if (IsEndJumpTweener()) {
				mSuika1Jump.Jump();
				mSuika2Jump.Jump();
				mSuika3Jump.Jump();
				mSuika4Jump.Jump();
				mSuika5Jump.Jump();
				mPlayOneTime = false;
			}
		}

		return 0;
	}

	bool IsEndJumpTweener(){
		if(!mSuika1Jump.Jumping 
			&& !mSuika2Jump.Jumping 
			&& !mSuika3Jump.Jumping 
			&& !mSuika4Jump.Jumping 
			&& !mSuika5Jump.Jumping ){
			return true;
		}
		return false;
	}

	public void CheckHitCount(){
		// HitWMCount counts every call, but hit_count rises only when no piece is jumping, so
		// rapid hits raise the first counter and not the second.
		HitWMCount++;

		if(hit_count == 0){
			KyUtil.SetVisibleWithChildren(mSuika, false);
			KyUtil.SetVisibleWithChildren(mSuika1, true);
			KyUtil.SetVisibleWithChildren(mSuika2, true);
			KyUtil.SetVisibleWithChildren(mSuika3, true);
			KyUtil.SetVisibleWithChildren(mSuika4, true);
			KyUtil.SetVisibleWithChildren(mSuika5, true);
		}

		if(IsEndJumpTweener()){
			hit_count++;
			isHit = true;
			mPlayOneTime = true;
		}
	}

	public void CheckHitGround(){
		HitGroundCount++;
	}

	/// <summary>
	/// Order matters: one melon hit gives 0, and two or more also set secret to 46. No hits of
	/// either kind give 2, and ground hits with no melon hits give 3.
	/// </summary>
	public void CheckResult(){

		if(HitWMCount == 1){
			CommandManager.SetVariable("result", 0);
		}else if(HitWMCount >= 2){
			CommandManager.SetVariable("result", 0);
			CommandManager.SetVariable("secret", 46);
		}else if( (HitGroundCount == 0) && (HitWMCount == 0) ){
			CommandManager.SetVariable("result", 2);
		}else{
			if(HitGroundCount > 0)
				CommandManager.SetVariable("result", 3);
		}
	}
}
