/*
 * Drives a drag-to-assemble sequence for a figure built from separate sibling objects, and can
 * switch the figure between a standing "omae" layout and a plane layout. Start looks up the parts
 * and enters StateFusion, and UpdateCore runs the current state function once per frame through
 * KyStateManager. While StateFusion runs, dragging moves the chest, and UpdateOmae lays the arm
 * parts out around it. The head-to-chest and chest-to-legs gaps then decide whether docking
 * succeeds, fails or snaps the chest into place. Outcomes are written to the "result" script
 * variable and end in a success flight, a fail animation or no state at all. The public
 * OnStartTransformation and ChangeStateFusionFail let other components switch the state from
 * outside.
 */
using UnityEngine;

/// <summary>
/// Each state function returns 0 and branches on mState.Sequence, advancing it with Sequence++ so
/// that a state moves at most one step per frame; mElapsedTime is reset at most steps so each wait
/// is measured from the step before it.
/// </summary>
public class KyFusionOmae : KyScriptObject {
  /// <summary>
  /// Holds the current state function; StateFusion, the two transformation states and the success
  /// and fail states all run through it, and ChangeState(null) leaves none of this class's states
  /// running.
  /// </summary>
  KyStateManager mState = new KyStateManager();
  /// <summary>
  /// Per-state timer: advanced by DeltaTime at the top of every state function and zeroed when a
  /// step starts, so checks like "&gt;= 0.3f" mean seconds since the last reset.
  /// </summary>
  float mElapsedTime;
  float mInputElapsedTime;
  /// <summary>
  /// Drag input; OmaeDrag reads its InputState and DeltaPosition each StateFusion frame to move the
  /// chest.
  /// </summary>
  KyInputDrag mInput = new KyInputDrag();
  /// <summary>
  /// Selects both the layout that UpdateOmae applies and which branch StateFusion tests;
  /// StartTransformation1 sets it and StartTransformation2 clears it, in their first steps.
  /// </summary>
  bool mIsPlane;
  /// <summary>
  /// Set once the figure has turned into a plane; nothing here clears it, so a later return to the
  /// standing form still counts as transformed when the "result" value is chosen.
  /// </summary>
  bool mTransformed = false;
  /// <summary>
  /// Becomes true on the first frame a touch-down moves the chest; it only changes the failure
  /// result (2 instead of 0) in single-player mode.
  /// </summary>
  bool mUserInput = false;
  /// <summary>
  /// Part objects found by name in Start; UpdateOmae positions them relative to mChest, and the
  /// transformation states move, hide and show them.
  /// </summary>
  GameObject mHead;
  GameObject mLegs;
  GameObject mChest;
  GameObject mLeftShoulder;
  GameObject mRightShoulder;
  GameObject mLeftUpperArm;
  GameObject mRightUpperArm;
  GameObject mLeftLowerArm;
  GameObject mRightLowerArm;
  GameObject mLeftFist;
  GameObject mRightFist;
  GameObject mPlaneHead;
  GameObject mLeftWing;
  GameObject mRightWing;
  /// <summary>
  /// Explosion and smoke objects are only assigned during StateFusionFail step 2, so they stay null
  /// in every other state.
  /// </summary>
  GameObject mExplosion;
  GameObject mSmog1;
  GameObject mSmog2;

  /// <summary>
  /// Every FindSibling result is used without a null check, so each named part must exist as a
  /// sibling when Start runs; the state machine starts only after all of them are cached.
  /// </summary>
  protected override void Start() {
    base.Start();
    mHead = KyUtil.FindSibling(gameObject, "head");
    mLegs = KyUtil.FindSibling(gameObject, "legs");
    mChest = KyUtil.FindSibling(gameObject, "chest");
    mLeftShoulder = KyUtil.FindSibling(gameObject, "leftshoulder");
    mRightShoulder = KyUtil.FindSibling(gameObject, "rightshoulder");
    mLeftUpperArm = KyUtil.FindSibling(gameObject, "leftupperarm");
    mRightUpperArm = KyUtil.FindSibling(gameObject, "rightupperarm");
    mLeftLowerArm = KyUtil.FindSibling(gameObject, "leftlowerarm");
    mRightLowerArm = KyUtil.FindSibling(gameObject, "rightlowerarm");
    mLeftFist = KyUtil.FindSibling(gameObject, "leftfist");
    mRightFist = KyUtil.FindSibling(gameObject, "rightfist");
    mPlaneHead = KyUtil.FindSibling(gameObject, "planehead");
    mLeftWing = KyUtil.FindSibling(gameObject, "leftwing");
    // Turns the left wing 180 degrees about Y once; no later code here sets either wing's rotation
    // again, so this holds through both transformations.
    mLeftWing.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
    mRightWing = KyUtil.FindSibling(gameObject, "rightwing");
    mElapsedTime = 0f;
    mState.ChangeState(StateFusion);
  }

  /// <summary>
  /// Each frame runs exactly one call of whatever state function mState currently holds.
  /// </summary>
  protected override void UpdateCore() {
    mState.Execute();
  }

  /// <summary>
  /// Docking check, run every frame until success or failure; it moves the chest from input first,
  /// then tests the part gaps on that frame's positions.
  /// </summary>
  int StateFusion() {
    mElapsedTime += DeltaTime;
    mInputElapsedTime += DeltaTime;
    // Dragging comes first so the gap tests below see the chest where the player just left it.
    OmaeDrag();
    // Standing layout: succeeds when the chest sits close under the head and close above the legs
    // while head and legs are far enough apart, and fails when head and legs come closer than 185
    // units.
    if (!mIsPlane) {
      if (mState.Sequence == 0) {
        // These vectors convert to Vector2, dropping z, and are taken once, before any snapping
        // below, so all three tests in this frame use the pre-snap positions.
        Vector2 difHeadChest = mHead.transform.localPosition - mChest.transform.localPosition;
        Vector2 difLegsChest = mLegs.transform.localPosition - mChest.transform.localPosition;
        Vector2 difHeadLegs = mHead.transform.localPosition - mLegs.transform.localPosition;
        DebugUtil.Log("difHeadLegs="+difHeadLegs+" difHeadLegs.magnitude=" + difHeadLegs.magnitude);
        // Snapping and success are only possible while the chest x is strictly between 70 and 130;
        // outside that band only the failure test below can end the state.
        if (mChest.transform.localPosition.x > 70f && mChest.transform.localPosition.x < 130f) {
          // When the chest is less than 65 below the head and the head-legs span exceeds 170, the
          // chest is pulled to exactly 63 below the head. Example: head y 150, chest y 90 gives
          // 60, so the chest moves to 87.
          if (difHeadChest.y < 65f && difHeadLegs.magnitude > 170f) {
            mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mHead.transform.localPosition.y - 63f, mChest.transform.localPosition.z);
            UpdateOmae();
          }
          // Same snap against the legs: if the chest is less than 128 above them it is pushed to
          // exactly 126 above. Running after the head snap, this one wins when both fire.
          // Continuing the example with legs at y -35: -125 > -128, so the chest ends at 91.
          if (difLegsChest.y > (-128f) && difHeadLegs.magnitude > 170f) {
            mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mLegs.transform.localPosition.y + 126, mChest.transform.localPosition.z);
            UpdateOmae();
          }
          // Uses the pre-snap gaps: head 150, chest 90, legs -35 gives 60 <= 65, -125 >= -128 and
          // a span of 185, so docking succeeds even though the chest was just moved to 91.
          if (difHeadChest.y <= 65f && difLegsChest.y >= (-128f) && difHeadLegs.magnitude >= 185f) {
            // The red fires are destroyed here, which is why UpdateOmae checks them for null on
            // later calls.
            Destroy(KyUtil.FindSibling(this.gameObject, "leftredfire"));
            Destroy(KyUtil.FindSibling(this.gameObject, "rightredfire"));
            Destroy(KyUtil.FindSibling(this.gameObject, "headgrayfire"));
            // KyFusion on this object is told first, then the result is chosen.
            GetComponent<KyFusion>().ChangeStateFusionSuccess();
            // Result table: transformed gives 1. Otherwise a chest x within 95 to 105 gives 3 in
            // MULTI mode and 0 elsewhere, and any other x in the 70 to 130 band gives 2 in MULTI
            // mode and 1 elsewhere.
            if (mTransformed) {
              CommandManager.SetVariable("result", 1);
            }
            else {
              if (mChest.transform.localPosition.x >= 95f && mChest.transform.localPosition.x <= 105f) {
                if(GameEngine.GameMode == KyConst.GameMode.MULTI) {
                  CommandManager.SetVariable("result", 3);
                }
                else {
                  CommandManager.SetVariable("result", 0);
                }
              }
              else {
                if (GameEngine.GameMode == KyConst.GameMode.MULTI) {
                  CommandManager.SetVariable("result", 2);
                }
                else {
                  CommandManager.SetVariable("result", 1);
                }
              }
            }
            // Centres the chest at x 100 after the result is chosen, so the off-centre test above
            // saw the player's own x.
            mChest.transform.localPosition = new Vector3(100f, mChest.transform.localPosition.y, mChest.transform.localPosition.z);
            UpdateOmae();
            mElapsedTime = 0f;
            KyAudioManager.Instance.PlayOneShot("se_docking_succeed");
            // Removing check_transformation here and in both failure paths marks the check as
            // finished for anything else that looks the object up.
            Destroy(KyUtil.FindSibling(this.gameObject, "check_transformation"));
            mState.ChangeState(StateFusionSuccess);
          }
        }
        // Failure test, applied whatever the chest x is; because success needs a span of at least
        // 185, success and failure never both fire in one frame.
        if (difHeadLegs.magnitude < 185f) {
          // Puts the red fires back at their standing offsets under the chest (±20, -68) before
          // the state ends.
          KyUtil.FindSibling(this.gameObject, "leftredfire").transform.localPosition = new Vector3(mChest.transform.localPosition.x + 20f, mChest.transform.localPosition.y - 68f, 0f);
          KyUtil.FindSibling(this.gameObject, "rightredfire").transform.localPosition = new Vector3(mChest.transform.localPosition.x - 20f, mChest.transform.localPosition.y - 68f, 0f);
          mElapsedTime = 0f;
          // Failure result: MULTI mode always gives 0; otherwise transformed gives 3, a player who
          // has dragged gives 2, and no interaction gives 0.
          if (GameEngine.GameMode == KyConst.GameMode.MULTI) {
            CommandManager.SetVariable("result", 0);
          }
          else if (mTransformed) {
            CommandManager.SetVariable("result", 3);
          }
          else if (mUserInput) {
            CommandManager.SetVariable("result", 2);
          }
          else {
            CommandManager.SetVariable("result", 0);
          }
          Destroy(KyUtil.FindSibling(this.gameObject, "check_transformation"));
          // No follow-up state is given, so dragging stops and nothing here runs again unless a
          // public method sets a new state.
          mState.ChangeState(null);
        }
      }
    }
    else {
      // Plane layout: there is no success path here; the chest can only be snapped or bumped away,
      // and the state ends only when head and legs come closer than 230.
      if (mState.Sequence == 0) {
        Vector2 difHeadChest = mHead.transform.localPosition - mChest.transform.localPosition;
        Vector2 difHeadLegs = mHead.transform.localPosition - mLegs.transform.localPosition;
        Vector2 difChestLegs = mChest.transform.localPosition - mLegs.transform.localPosition;
        // Same 70 to 130 band as the standing form, with larger gaps of 120 to the head and 230 to
        // the legs.
        if (mChest.transform.localPosition.x > 70f && mChest.transform.localPosition.x < 130f) {
          // If the chest is above y 35, the head above y 160 and the gap under the head below 120,
          // the chest is held exactly 120 below the head.
          if (mChest.transform.localPosition.y > 35 && difHeadChest.y < 120f && mHead.transform.localPosition.y > 160) {
            mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mHead.transform.localPosition.y - 120f, mChest.transform.localPosition.z);
            UpdateOmae();
          }
          else if (difChestLegs.y < 230f && difHeadLegs.magnitude > 300f) {
            mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mLegs.transform.localPosition.y + 230, mChest.transform.localPosition.z);
            UpdateOmae();
            // A chest left above y 55 by that snap is moved to (-120, 80, 5). Continuing the
            // example, 130 > 55 so it jumps there, outside the 70 to 130 band; legs at -200 would
            // give 30 and leave it in place.
            if (mChest.transform.localPosition.y > 55) {
              mChest.transform.localPosition = new Vector3(-120f, 80f, 5f);
              UpdateOmae();
            }
          }
        }
        // Plane failure: MULTI mode gives 0 and any other mode gives 3, regardless of mUserInput.
        if (difHeadLegs.magnitude < 230f) {
          mElapsedTime = 0f;
          if (GameEngine.GameMode == KyConst.GameMode.MULTI) {
            CommandManager.SetVariable("result", 0);
          }
          else {
            CommandManager.SetVariable("result", 3);
          }
          Destroy(KyUtil.FindSibling(this.gameObject, "check_transformation"));
          mState.ChangeState(null);
        }
      }
    }
    return 0;
  }

  /// <summary>
  /// Success flight: after a 2 s pause the whole figure moves together via UpdateAll, first
  /// down-left and then straight up off screen.
  /// </summary>
  int StateFusionSuccess() {
    mElapsedTime += DeltaTime;
    if (mState.Sequence == 0) {
      // mElapsedTime was zeroed in the success branch, so this waits 2 s from the docking frame.
      if (mElapsedTime >= 2f) {
        // 80 units per second left; from the centred x of 100 the chest passes x 0 after about
        // 1.25 s.
        mChest.transform.Translate(new Vector3(-80f, -100f, 0f) * DeltaTime);
        UpdateAll();
        // x is the exit test for this step even though y is also falling at 100 units per second.
        if (mChest.transform.localPosition.x < 0f) {
          mElapsedTime = 0f;
          mState.Sequence++;
        }
      }
    }
    else if (mState.Sequence == 1) {
      // UpdateAll, not just UpdateOmae, so head, legs and gray fires rise with the chest.
      mChest.transform.Translate(new Vector3(0f, 500f, 0f) * DeltaTime);
      UpdateAll();
      if (mChest.transform.localPosition.y > 600f) {
        mElapsedTime = 0f;
        // Once y passes 600, the command frame jumps by 2000 and the state clears.
        CommandManager.MoveFrame(2000);
        mState.ChangeState(null);
      }
    }
    return 0;
  }

  /// <summary>
  /// Fail animation: tweens the chest to a fixed spot, spawns an explosion with two smoke objects,
  /// then sinks them all until the chest is below y -350. It is reached only through
  /// ChangeStateFusionFail.
  /// </summary>
  int StateFusionFail() {
    mElapsedTime += DeltaTime;
    if (mState.Sequence == 0) {
      // This tween does not set UseScriptTime, unlike the transformation tweens.
      KyTweener tween = mChest.AddComponent<KyTweener>();
      tween.IgnoreZ = true;
      tween.AutoDestroy = true;
      tween.UseFlag = KyTweener.UseFlags.UsePosition;
      tween.StartPosition = mChest.transform.localPosition;
      tween.EndPosition = new Vector3(-160f, 20f, mChest.transform.localPosition.z);
      // Duration is distance over 400, a speed of 400 units per second. Example: a chest at (100,
      // 20) is 260 away from (-160, 20), so the tween takes 0.65 s.
      tween.Duration = 1f*((mChest.transform.localPosition-tween.EndPosition).magnitude/400f);
      UpdateOmae();
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 1) {
      // Only UpdateOmae runs here, so the arms follow the tweened chest while head and legs stay
      // put.
      UpdateOmae();
      // Step 2 starts once the chest no longer carries a KyTweener component.
      if (mChest.GetComponent<KyTweener>() == null) {
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 2) {
      // The explosion is created through CommandManager, while the smoke objects are existing
      // siblings that are only repositioned; the timer is zeroed for the smoke delays.
      mExplosion = CommandManager.CreateKyObject("explosion", "fusion/explosion");
      mSmog1 = KyUtil.FindSibling(this.gameObject, "smog1");
      mSmog1.transform.localPosition = new Vector3(-240f, -100f, -14f);
      mSmog2 = KyUtil.FindSibling(this.gameObject, "smog2");
      mSmog2.transform.localPosition = new Vector3(-80f, -25f, -14f);
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 3) {
      // The smog2 animation switches after 0.1 s; meanwhile chest, explosion and both smoke
      // objects sink at 50 units per second.
      if (mElapsedTime >= 0.1f) {
        mSmog2.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
        mState.Sequence++;
      }
      mChest.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      UpdateOmae();
      mExplosion.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog1.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog2.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
    }
    else if (mState.Sequence == 4) {
      // The timer is not reset in step 3, so this 0.25 s is counted from step 2 and the smog1
      // switch comes about 0.15 s after smog2's.
      if (mElapsedTime >= 0.25f) {
        mSmog1.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
        mState.Sequence++;
      }
      mChest.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      UpdateOmae();
      mExplosion.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog1.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog2.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
    }
    else if (mState.Sequence == 5) {
      mChest.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      UpdateOmae();
      mExplosion.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog1.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      mSmog2.transform.Translate(new Vector3(0f, -50f, 0f)*DeltaTime);
      // Sinking continues until the chest is below y -350, then the command frame jumps by 1000
      // and the state clears.
      if (mChest.transform.localPosition.y < -350f) {
        CommandManager.MoveFrame(1000);
        mState.ChangeState(null);
      }
    }
    return 0;
  }

  /// <summary>
  /// Standing-to-plane transformation: fires off, shoulders rotate, arms fold with chained tweens,
  /// then plane head, wings and fires appear, then StateFusion resumes. Each step's wait matches
  /// the tween duration set by the step before it.
  /// </summary>
  int StateStartTransformation1() {
    mElapsedTime += DeltaTime;
    if (mState.Sequence == 0) {
      // mIsPlane flips at once, but UpdateOmae is not called in this state, so the tweens are not
      // overwritten; the plane layout first applies when StateFusion resumes and a drag calls
      // UpdateOmae.
      mIsPlane = true;
      mTransformed = true;
      // "secret" is set to 2 on the first transformation and is never changed by this class.
      CommandManager.SetVariable("secret", 2);
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      // AnimationIndex 1 on the red fires here, then the next frame hides them.
      leftredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
      rightredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 1) {
      // Runs one frame after step 0, with no time check.
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      KyUtil.SetVisibleWithChildren(leftredfire, false);
      KyUtil.SetVisibleWithChildren(rightredfire, false);
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 2) {
      // After 0.3 s the shoulders turn a quarter turn in opposite directions and each moves 4
      // units in toward the chest (left from +84 to +80, right from -84 to -80).
      if (mElapsedTime >= 0.3f) {
        mLeftShoulder.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        // The move is applied by hand and reversed by += / -= in StateStartTransformation2 step 6.
        mLeftShoulder.transform.localPosition -= new Vector3(4f, 0f, 0f);
        mRightShoulder.transform.localRotation =  Quaternion.Euler(0f, 0f, 270f);
        mRightShoulder.transform.localPosition += new Vector3(4f, 0f, 0f);
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 3) {
      if (mElapsedTime >= 0.3f) {
        // Lower arms rise 21 and fists rise 60 over 0.5 s; the next step waits exactly that long.
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition+new Vector3(0f, 21f, 0f);
        leftlowerarmTween.Duration = 0.5f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition+new Vector3(0f, 21f, 0f);
        rightlowerarmTween.Duration = 0.5f;
        rightlowerarmTween.UseScriptTime = true;
        KyTweener leftfistTween = mLeftFist.AddComponent<KyTweener>();
        leftfistTween.IgnoreZ = true;
        leftfistTween.AutoDestroy = true;
        leftfistTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftfistTween.StartPosition = mLeftFist.transform.localPosition;
        leftfistTween.EndPosition = mLeftFist.transform.localPosition+new Vector3(0f, 60f, 0f);
        leftfistTween.Duration = 0.5f;
        leftfistTween.UseScriptTime = true;
        KyTweener rightfistTween = mRightFist.AddComponent<KyTweener>();
        rightfistTween.IgnoreZ = true;
        rightfistTween.AutoDestroy = true;
        rightfistTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightfistTween.StartPosition = mRightFist.transform.localPosition;
        rightfistTween.EndPosition = mRightFist.transform.localPosition+new Vector3(0f, 60f, 0f);
        rightfistTween.Duration = 0.5f;
        rightfistTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 4) {
      if (mElapsedTime >= 0.5f) {
        // Upper arms and fists are hidden before the shoulders and lower arms shift a further 3
        // units inward over 0.2 s.
        KyUtil.SetVisibleWithChildren(mLeftUpperArm, false);
        KyUtil.SetVisibleWithChildren(mRightUpperArm, false);
        KyUtil.SetVisibleWithChildren(mLeftFist, false);
        KyUtil.SetVisibleWithChildren(mRightFist, false);
        KyTweener leftshoulderTween = mLeftShoulder.AddComponent<KyTweener>();
        leftshoulderTween.IgnoreZ = true;
        leftshoulderTween.AutoDestroy = true;
        leftshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftshoulderTween.StartPosition = mLeftShoulder.transform.localPosition;
        // Together with the 4 units in step 2 and the 50 down in step 5, the left shoulder goes
        // from (+84, +23) to (+77, -27) relative to the chest, the plane-layout offset in
        // UpdateOmae.
        leftshoulderTween.EndPosition = mLeftShoulder.transform.localPosition+new Vector3(-3f, 0f, 0f);
        leftshoulderTween.Duration = 0.2f;
        leftshoulderTween.UseScriptTime = true;
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition+new Vector3(-3f, 0f, 0f);
        leftlowerarmTween.Duration = 0.2f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightshoulderTween = mRightShoulder.AddComponent<KyTweener>();
        rightshoulderTween.IgnoreZ = true;
        rightshoulderTween.AutoDestroy = true;
        rightshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightshoulderTween.StartPosition = mRightShoulder.transform.localPosition;
        rightshoulderTween.EndPosition = mRightShoulder.transform.localPosition+new Vector3(3f, 0f, 0f);
        rightshoulderTween.Duration = 0.2f;
        rightshoulderTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition+new Vector3(3f, 0f, 0f);
        rightlowerarmTween.Duration = 0.2f;
        rightlowerarmTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 5) {
      if (mElapsedTime >= 0.2f) {
        // Shoulders and lower arms drop 50 over 0.5 s.
        KyTweener leftshoulderTween = mLeftShoulder.AddComponent<KyTweener>();
        leftshoulderTween.IgnoreZ = true;
        leftshoulderTween.AutoDestroy = true;
        leftshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftshoulderTween.StartPosition = mLeftShoulder.transform.localPosition;
        leftshoulderTween.EndPosition = mLeftShoulder.transform.localPosition+new Vector3(0f, -50f, 0f);
        leftshoulderTween.Duration = 0.5f;
        leftshoulderTween.UseScriptTime = true;
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition+new Vector3(0f, -50f, 0f);
        leftlowerarmTween.Duration = 0.5f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightshoulderTween = mRightShoulder.AddComponent<KyTweener>();
        rightshoulderTween.IgnoreZ = true;
        rightshoulderTween.AutoDestroy = true;
        rightshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightshoulderTween.StartPosition = mRightShoulder.transform.localPosition;
        rightshoulderTween.EndPosition = mRightShoulder.transform.localPosition+new Vector3(0f, -50f, 0f);
        rightshoulderTween.Duration = 0.5f;
        rightshoulderTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition+new Vector3(0f, -50f, 0f);
        rightlowerarmTween.Duration = 0.5f;
        rightlowerarmTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 6) {
      if (mElapsedTime >= 0.5f) {
        // The plane head starts on the chest, one unit further in z, and tweens up 65, the offset
        // UpdateOmae keeps for it in the plane layout.
        mPlaneHead.transform.localPosition = mChest.transform.localPosition + new Vector3(0f, 0f, 1f);
        KyUtil.SetVisibleWithChildren(mPlaneHead, true);
        KyTweener planeheadTween = mPlaneHead.AddComponent<KyTweener>();
        planeheadTween.IgnoreZ = true;
        planeheadTween.AutoDestroy = true;
        planeheadTween.UseFlag = KyTweener.UseFlags.UsePosition;
        planeheadTween.StartPosition = mPlaneHead.transform.localPosition;
        planeheadTween.EndPosition = mPlaneHead.transform.localPosition+new Vector3(0f, 65f, 0f);
        planeheadTween.Duration = 0.5f;
        planeheadTween.UseScriptTime = true;
        // Each wing starts 20 above its lower arm and slides 40 outward (left +40, right -40) to
        // match UpdateOmae's plane wing offsets.
        mLeftWing.transform.localPosition = mLeftLowerArm.transform.localPosition + new Vector3(0f, 20f, 1f);
        KyUtil.SetVisibleWithChildren(mLeftWing, true);
        KyTweener leftwingTween = mLeftWing.AddComponent<KyTweener>();
        leftwingTween.IgnoreZ = true;
        leftwingTween.AutoDestroy = true;
        leftwingTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftwingTween.StartPosition = mLeftWing.transform.localPosition;
        leftwingTween.EndPosition = mLeftWing.transform.localPosition+new Vector3(40f, 0f, 0f);
        leftwingTween.Duration = 0.5f;
        leftwingTween.UseScriptTime = true;
        mRightWing.transform.localPosition = mRightLowerArm.transform.localPosition + new Vector3(0f, 20f, 1f);
        KyUtil.SetVisibleWithChildren(mRightWing, true);
        KyTweener rightwingTween = mRightWing.AddComponent<KyTweener>();
        rightwingTween.IgnoreZ = true;
        rightwingTween.AutoDestroy = true;
        rightwingTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightwingTween.StartPosition = mRightWing.transform.localPosition;
        rightwingTween.EndPosition = mRightWing.transform.localPosition+new Vector3(-40f, 0f, 0f);
        rightwingTween.Duration = 0.5f;
        rightwingTween.UseScriptTime = true;

        GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
        // The red fires reappear under the lower arms (-53 in y) instead of under the chest, with
        // animation index 0.
        leftredfire.transform.localPosition = mLeftLowerArm.transform.localPosition+new Vector3(0f, -53f, 1f);
        GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
        rightredfire.transform.localPosition = mRightLowerArm.transform.localPosition+new Vector3(0f, -53f, 1f);
        leftredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
        rightredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 7) {
      // After 0.6 s the command frame jumps by 5 and StateFusion resumes, now testing the plane
      // branch.
      if (mElapsedTime >= 0.6f) {
        CommandManager.MoveFrame(5);
        mElapsedTime = 0f;
        mState.ChangeState(StateFusion);
      }
    }
    return 0;
  }

  /// <summary>
  /// Plane-to-standing transformation: mostly the reverse of StateStartTransformation1 with the
  /// same step timing, ending back in StateFusion with mIsPlane false. mTransformed stays true.
  /// </summary>
  int StateStartTransformation2() {
    mElapsedTime += DeltaTime;
    if (mState.Sequence == 0) {
      // Cleared immediately; as in the other transformation, UpdateOmae is not called until
      // StateFusion resumes.
      mIsPlane = false;
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      leftredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
      rightredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 1) {
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      KyUtil.SetVisibleWithChildren(leftredfire, false);
      KyUtil.SetVisibleWithChildren(rightredfire, false);
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 2) {
      // Unlike the forward path this step has no wait; it runs the frame after the fires are
      // hidden.
      KyTweener planeheadTween = mPlaneHead.AddComponent<KyTweener>();
      planeheadTween.IgnoreZ = true;
      planeheadTween.AutoDestroy = true;
      planeheadTween.UseFlag = KyTweener.UseFlags.UsePosition;
      planeheadTween.StartPosition = mPlaneHead.transform.localPosition;
      // Plane head tweens 65 back down onto the chest.
      planeheadTween.EndPosition = mPlaneHead.transform.localPosition-new Vector3(0f, 65f, 0f);
      planeheadTween.Duration = 0.5f;
      planeheadTween.UseScriptTime = true;
      KyTweener leftwingTween = mLeftWing.AddComponent<KyTweener>();
      leftwingTween.IgnoreZ = true;
      leftwingTween.AutoDestroy = true;
      leftwingTween.UseFlag = KyTweener.UseFlags.UsePosition;
      leftwingTween.StartPosition = mLeftWing.transform.localPosition;
      // Subtracting these offsets moves each wing 40 back inward toward its lower arm.
      leftwingTween.EndPosition = mLeftWing.transform.localPosition-new Vector3(40f, 0f, 0f);
      leftwingTween.Duration = 0.5f;
      leftwingTween.UseScriptTime = true;
      KyTweener rightwingTween = mRightWing.AddComponent<KyTweener>();
      rightwingTween.IgnoreZ = true;
      rightwingTween.AutoDestroy = true;
      rightwingTween.UseFlag = KyTweener.UseFlags.UsePosition;
      rightwingTween.StartPosition = mRightWing.transform.localPosition;
      rightwingTween.EndPosition = mRightWing.transform.localPosition-new Vector3(-40f, 0f, 0f);
      rightwingTween.Duration = 0.5f;
      rightwingTween.UseScriptTime = true;
      mElapsedTime = 0f;
      mState.Sequence++;
    }
    else if (mState.Sequence == 3) {
      if (mElapsedTime >= 0.5f) {
        // Plane parts are hidden after their 0.5 s tween; shoulders then rise 53 and lower arms
        // 50, because subtracting a negative y moves them up.
        KyUtil.SetVisibleWithChildren(mPlaneHead, false);
        KyUtil.SetVisibleWithChildren(mLeftWing, false);
        KyUtil.SetVisibleWithChildren(mRightWing, false);
        KyTweener leftshoulderTween = mLeftShoulder.AddComponent<KyTweener>();
        leftshoulderTween.IgnoreZ = true;
        leftshoulderTween.AutoDestroy = true;
        leftshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftshoulderTween.StartPosition = mLeftShoulder.transform.localPosition;
        leftshoulderTween.EndPosition = mLeftShoulder.transform.localPosition-new Vector3(0f, -53f, 0f);
        leftshoulderTween.Duration = 0.5f;
        leftshoulderTween.UseScriptTime = true;
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition-new Vector3(0f, -50f, 0f);
        leftlowerarmTween.Duration = 0.5f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightshoulderTween = mRightShoulder.AddComponent<KyTweener>();
        rightshoulderTween.IgnoreZ = true;
        rightshoulderTween.AutoDestroy = true;
        rightshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightshoulderTween.StartPosition = mRightShoulder.transform.localPosition;
        rightshoulderTween.EndPosition = mRightShoulder.transform.localPosition-new Vector3(0f, -53f, 0f);
        rightshoulderTween.Duration = 0.5f;
        rightshoulderTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition-new Vector3(0f, -50f, 0f);
        rightlowerarmTween.Duration = 0.5f;
        rightlowerarmTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 4) {
      if (mElapsedTime >= 0.5f) {
        KyTweener leftshoulderTween = mLeftShoulder.AddComponent<KyTweener>();
        leftshoulderTween.IgnoreZ = true;
        leftshoulderTween.AutoDestroy = true;
        leftshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftshoulderTween.StartPosition = mLeftShoulder.transform.localPosition;
        // Subtracting these x offsets moves each shoulder and lower arm 3 units outward, undoing
        // the inward shift of the forward path.
        leftshoulderTween.EndPosition = mLeftShoulder.transform.localPosition-new Vector3(-3f, 0f, 0f);
        leftshoulderTween.Duration = 0.2f;
        leftshoulderTween.UseScriptTime = true;
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition-new Vector3(-3f, 0f, 0f);
        leftlowerarmTween.Duration = 0.2f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightshoulderTween = mRightShoulder.AddComponent<KyTweener>();
        rightshoulderTween.IgnoreZ = true;
        rightshoulderTween.AutoDestroy = true;
        rightshoulderTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightshoulderTween.StartPosition = mRightShoulder.transform.localPosition;
        rightshoulderTween.EndPosition = mRightShoulder.transform.localPosition-new Vector3(3f, 0f, 0f);
        rightshoulderTween.Duration = 0.2f;
        rightshoulderTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition-new Vector3(3f, 0f, 0f);
        rightlowerarmTween.Duration = 0.2f;
        rightlowerarmTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 5) {
      if (mElapsedTime >= 0.2f) {
        // Upper arms and fists are placed at the standing offsets, except the fists start 28 below
        // the chest; the 60-unit drop below brings them to -88, the fist offset in UpdateOmae.
        mLeftUpperArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 79f, mChest.transform.localPosition.y - 10f, 5f);
        mRightUpperArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 79f, mChest.transform.localPosition.y - 10f, 5f);
        mLeftFist.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 80f, mChest.transform.localPosition.y - 28f, 5f);
        mRightFist.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 80f, mChest.transform.localPosition.y - 28f, 5f);
        KyUtil.SetVisibleWithChildren(mLeftUpperArm, true);
        KyUtil.SetVisibleWithChildren(mRightUpperArm, true);
        KyUtil.SetVisibleWithChildren(mLeftFist, true);
        KyUtil.SetVisibleWithChildren(mRightFist, true);
        KyTweener leftlowerarmTween = mLeftLowerArm.AddComponent<KyTweener>();
        leftlowerarmTween.IgnoreZ = true;
        leftlowerarmTween.AutoDestroy = true;
        leftlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftlowerarmTween.StartPosition = mLeftLowerArm.transform.localPosition;
        // Lower arms drop 17 while the fists drop 60, both over 0.5 s.
        leftlowerarmTween.EndPosition = mLeftLowerArm.transform.localPosition-new Vector3(0f, 17f, 0f);
        leftlowerarmTween.Duration = 0.5f;
        leftlowerarmTween.UseScriptTime = true;
        KyTweener rightlowerarmTween = mRightLowerArm.AddComponent<KyTweener>();
        rightlowerarmTween.IgnoreZ = true;
        rightlowerarmTween.AutoDestroy = true;
        rightlowerarmTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightlowerarmTween.StartPosition = mRightLowerArm.transform.localPosition;
        rightlowerarmTween.EndPosition = mRightLowerArm.transform.localPosition-new Vector3(0f, 17f, 0f);
        rightlowerarmTween.Duration = 0.5f;
        rightlowerarmTween.UseScriptTime = true;
        KyTweener leftfistTween = mLeftFist.AddComponent<KyTweener>();
        leftfistTween.IgnoreZ = true;
        leftfistTween.AutoDestroy = true;
        leftfistTween.UseFlag = KyTweener.UseFlags.UsePosition;
        leftfistTween.StartPosition = mLeftFist.transform.localPosition;
        leftfistTween.EndPosition = mLeftFist.transform.localPosition-new Vector3(0f, 60f, 0f);
        leftfistTween.Duration = 0.5f;
        leftfistTween.UseScriptTime = true;
        KyTweener rightfistTween = mRightFist.AddComponent<KyTweener>();
        rightfistTween.IgnoreZ = true;
        rightfistTween.AutoDestroy = true;
        rightfistTween.UseFlag = KyTweener.UseFlags.UsePosition;
        rightfistTween.StartPosition = mRightFist.transform.localPosition;
        rightfistTween.EndPosition = mRightFist.transform.localPosition-new Vector3(0f, 60f, 0f);
        rightfistTween.Duration = 0.5f;
        rightfistTween.UseScriptTime = true;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 6) {
      if (mElapsedTime >= 0.5f) {
        // Rotation is reset and the 4-unit inward shift from the forward path is undone.
        mLeftShoulder.transform.localRotation =  Quaternion.Euler(0f, 0f, 0f);
        mLeftShoulder.transform.localPosition += new Vector3(4f, 0f, 0f);
        mRightShoulder.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        mRightShoulder.transform.localPosition -= new Vector3(4f, 0f, 0f);

        GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
        // Red fires return under the chest (±20, -68); their z is kept from the current transform.
        leftredfire.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 20f, mChest.transform.localPosition.y - 68f, leftredfire.transform.localPosition.z);
        GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
        rightredfire.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 20f, mChest.transform.localPosition.y - 68f, rightredfire.transform.localPosition.z);
        leftredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
        rightredfire.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
        mElapsedTime = 0f;
        mState.Sequence++;
      }
    }
    else if (mState.Sequence == 7) {
      if (mElapsedTime >= 0.6f) {
        // Same exit as the forward path: the command frame jumps by 5 and StateFusion resumes with
        // the standing-form tests.
        CommandManager.MoveFrame(5);
        mElapsedTime = 0f;
        mState.ChangeState(StateFusion);
      }
    }
    return 0;
  }

  /// <summary>
  /// Applies one frame of drag to the chest, clamps it to x in [-132, 132] and y in [-200, 200],
  /// and re-lays out the attached parts.
  /// </summary>
  void OmaeDrag() {
    // In preview mode the input is not updated, so InputState and DeltaPosition keep whatever
    // values they last had.
    if (CommandManager.PreviewMode == false) {
      mInput.Update();
    }
    // Only a TouchDown state moves the chest.
    if (mInput.InputState == KyInputDrag.State.TouchDown) {
      // x is clamped while the delta is added. Example: a chest at x 120 with a delta of 20 would
      // reach 140, so it is set to 132, and y still takes its full delta.
      if (mChest.transform.localPosition.x + mInput.DeltaPosition.x < -132f) {
        mChest.transform.localPosition = new Vector3(-132f, mChest.transform.localPosition.y + mInput.DeltaPosition.y, mChest.transform.localPosition.z);
      }
      else if (mChest.transform.localPosition.x + mInput.DeltaPosition.x > 132f) {
        mChest.transform.localPosition = new Vector3(132f, mChest.transform.localPosition.y + mInput.DeltaPosition.y, mChest.transform.localPosition.z);
      }
      else {
        mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x + mInput.DeltaPosition.x, mChest.transform.localPosition.y + mInput.DeltaPosition.y, mChest.transform.localPosition.z);
      }
      // y is clamped after the move, to the range -200 to 200.
      if (mChest.transform.localPosition.y > 200f) {
        mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, 200f, mChest.transform.localPosition.z);
      }
      else if (mChest.transform.localPosition.y < -200f) {
        mChest.transform.localPosition = new Vector3(mChest.transform.localPosition.x, -200f, mChest.transform.localPosition.z);
      }
      // UpdateOmae runs only when the chest moved, keeping arms and fires attached.
      UpdateOmae();
      if (mUserInput == false) {
        mUserInput = true;
      }
    }
    else if(KyUtil.FindSibling(this.gameObject, "check_transformation") == null) {
      // With no touch and no check_transformation sibling, the command frame jumps by 5; this
      // repeats on every such StateFusion frame.
      CommandManager.MoveFrame(5);
    }
  }

  /// <summary>
  /// Whole-figure layout for the success flight: UpdateOmae for the arm parts, plus head 63 above
  /// and legs 126 below the chest and gray fires under the legs.
  /// </summary>
  void UpdateAll() {
    UpdateOmae();
    mHead.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mChest.transform.localPosition.y + 63f, mHead.transform.localPosition.z);
    mLegs.transform.localPosition = new Vector3(mChest.transform.localPosition.x, mChest.transform.localPosition.y - 126f, mLegs.transform.localPosition.z);
    // The gray fires are looked up by name on every call and used without a null check, so both
    // must exist for the whole flight.
    KyUtil.FindSibling(this.gameObject, "leftgrayfire").transform.localPosition = new Vector3(mLegs.transform.localPosition.x + 30f, mLegs.transform.localPosition.y - 116f, 12f);
    KyUtil.FindSibling(this.gameObject, "rightgrayfire").transform.localPosition = new Vector3(mLegs.transform.localPosition.x - 30f, mLegs.transform.localPosition.y - 116f, 12f);
  }

  /// <summary>
  /// Recomputes every attached part's position from the chest alone, so calling it after any chest
  /// move keeps the figure together; mIsPlane picks the standing or plane offsets.
  /// </summary>
  void UpdateOmae() {
    if (!mIsPlane) {
      // Standing offsets (left / right): shoulders ±84, +23; upper arms ±79, -10; lower arms ±80,
      // -46; fists ±80, -88. z values fix the draw depth, with shoulders and lower arms at 4 and
      // the rest at 5.
      mLeftShoulder.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 84f, mChest.transform.localPosition.y + 23f, 4f);
      mRightShoulder.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 84f, mChest.transform.localPosition.y + 23f, 4f);
      mLeftUpperArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 79f, mChest.transform.localPosition.y - 10f, 5f);
      mRightUpperArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 79f, mChest.transform.localPosition.y - 10f, 5f);
      mLeftLowerArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 80f, mChest.transform.localPosition.y - 46f, 4f);
      mRightLowerArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 80f, mChest.transform.localPosition.y - 46f, 4f);
      mLeftFist.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 80f, mChest.transform.localPosition.y - 88f, 5f);
      mRightFist.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 80f, mChest.transform.localPosition.y - 88f, 5f);
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      // The null checks let this run after the success path has destroyed the red fires.
      if (leftredfire != null) {
        leftredfire.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 20f, mChest.transform.localPosition.y - 68f, leftredfire.transform.localPosition.z);
      }
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      if (rightredfire != null) {
        rightredfire.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 20f, mChest.transform.localPosition.y - 68f, rightredfire.transform.localPosition.z);
      }
    }
    else {
      // Plane offsets: shoulders ±77, -27 and lower arms ±77, -76. Upper arms and fists are not
      // moved because StateStartTransformation1 hid them.
      mLeftShoulder.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 77f, mChest.transform.localPosition.y - 27f, 4f);
      mRightShoulder.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 77f, mChest.transform.localPosition.y - 27f, 4f);
      mLeftLowerArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x + 77f, mChest.transform.localPosition.y - 76f, 4f);
      mRightLowerArm.transform.localPosition = new Vector3(mChest.transform.localPosition.x - 77f, mChest.transform.localPosition.y - 76f, 4f);
      // Plane head and wings copy the chest or lower-arm z, unlike the fixed z values used for the
      // arm parts.
      mPlaneHead.transform.localPosition = mChest.transform.localPosition + new Vector3(0f, 65f, 0f);
      mLeftWing.transform.localPosition = mLeftLowerArm.transform.localPosition + new Vector3(40f, 20f, 0f);
      mRightWing.transform.localPosition = mRightLowerArm.transform.localPosition + new Vector3(-40f, 20f, 0f);
      GameObject leftredfire = KyUtil.FindSibling(this.gameObject, "leftredfire");
      if (leftredfire != null) {
        leftredfire.transform.localPosition = mLeftLowerArm.transform.localPosition + new Vector3(0f, -53f, 0f);
      }
      GameObject rightredfire = KyUtil.FindSibling(this.gameObject, "rightredfire");
      if (rightredfire != null) {
        rightredfire.transform.localPosition = mRightLowerArm.transform.localPosition + new Vector3(0f, -53f, 0f);
      }
    }
  }

  /// <summary>
  /// Entry point for starting a transformation from outside; the direction follows mIsPlane.
  /// </summary>
  public void OnStartTransformation() {
    // Ignored unless StateFusion is running, so a call during a transformation, success, failure
    // or after the state has cleared only logs.
    if (mState.State == StateFusion) {
      DebugUtil.Log("OnStartTransformation()!!");
      mElapsedTime = 0f;
      if (!mIsPlane) {
        mState.ChangeState(StateStartTransformation1);
      }
      else {
        mState.ChangeState(StateStartTransformation2);
      }
    }
    else {
      DebugUtil.Log("OnStartTransformation().. but the current state is not StateFusion.");
    }
  }

  /// <summary>
  /// Starts the fail animation from any current state, with no state check, and zeroes the timer
  /// first.
  /// </summary>
  public void ChangeStateFusionFail() {
    mElapsedTime = 0f;
    mState.ChangeState(StateFusionFail);
  }
}
