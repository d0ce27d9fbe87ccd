/*
 * Runs a scene in which the player drags the "omae_walking" sprite up the screen while two
 * children walk ahead of it. DoWalkOmae judges the turns queued by OmaeTurnLeft and OmaeTurnRight
 * against GOOD_DIRECTION to set mResult. It also enables dragging through mIsStarted and enters
 * PREPARE_STATE. CheckPrepareMotion then dequeues one turn, jumps to its frame and drops back to
 * NONE_STATE. CheckOmaeMotion dispatches on mState each frame. The moving states apply the drag,
 * rescale the sprite by its y and set its z from foot positions; WALKING_STATE, entered through
 * GoChildren, also walks the children. Reaching OMAE_MAX_Y moves to FINISH_STATE, and SetResult
 * writes mResult to "result", or 0 if the sprite stopped short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 3話の信号でおばが登場するシーンの挙動を処理するクラス。
/// </summary>
public class KySignal3 : KyScriptObject
{
    private const int TURN_CENTER = 0;
    private const int TURN_LEFT = 1;
    private const int TURN_RIGHT = 2;
    /// <summary>
    /// The expected turn order, right then left then right; DoWalkOmae gives result 3 only when the
    /// queue holds exactly these three in this order.
    /// </summary>
    private static readonly int [] GOOD_DIRECTION = {TURN_RIGHT, TURN_LEFT, TURN_RIGHT};
    // おばの高さ
    private const int OMAE_INIT_Y = -95;
    /// <summary>
    /// Dragging to this y ends the scene, while OMAE_MIN_Y is the y the sprite is held at from
    /// below; SetResult treats anything at or below OMAE_MAX_Y - 1 as not arrived.
    /// </summary>
    private const int OMAE_MAX_Y = 55;
    private const int OMAE_MIN_Y = -230;
    private const int OMAE_LENGTH = 155;
    /// <summary>
    /// Half sprite heights used by getObjectBottom to turn a centre y into a foot y.
    /// </summary>
    private const int OMAE_HALF_HEIGHT = 134;
    private const string OMAE_WALKING_ID = "omae_walking";
    private const string BOY_WALKING_ID = "walking_boy";
    private const string GIRL_WALKING_ID = "walking_girl";

    //子供の高さ
    private const int BOY_MAX_Y = 150;
    /// <summary>
    /// The walking boy's scale reaches 1 at BOY_MIN_Y and falls toward 0 at BOY_MAX_Y; outside this
    /// band CheckChildrenMoveState stops rescaling.
    /// </summary>
    private const int BOY_MIN_Y = -120;
    private const int BOY_HALF_HEIGHT = 70;
    //子供の移動頻度
    private const float CHILDREN_UPDATE_LATENCY = 0.2f; //0.2秒ごと！
    /// <summary>
    /// Each child stops walking once its y reaches this value.
    /// </summary>
    private const int CHILDREN_MAX_Y = 45;
    //子供の日和見度
    private const float WEIGHT = 0.25F;

    //おばの移動処理終了状態
    private const int NONE_STATE = 0;
    /// <summary>
    /// Values for mState; it starts at 0, which is NONE_STATE.
    /// </summary>
    private const int FINISH_STATE = 1;
    private const int PREPARE_STATE = 2;
    private const int WALKING_STATE = 3;


    private GameObject mOmae;
    private GameObject mBoy;
    private GameObject mGirl;

    /// <summary>
    /// Turns in the order they were requested; DoWalkOmae reads the whole queue and each
    /// PREPARE_STATE pass then drains one.
    /// </summary>
    private Queue<int> mOrderQueue;
    private float mElapsedTime;
    private bool mIsWalkingOmae;
    private int mState;
    private KyAudioElement elem;
    private int mResult;
    /// <summary>
    /// Stays false until DoWalkOmae, so input, z ordering and dragging do nothing before that.
    /// </summary>
    private bool mIsStarted;

    private KyStateManager mStateManager = new KyStateManager();
    private KyInputDrag mInput = new KyInputDrag();

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        elem = KyAudioManager.Instance.AudioElements[0];

        mOrderQueue = new Queue<int>();
        //カーテンの入手
        mOmae = KyUtil.FindSibling( gameObject, OMAE_WALKING_ID );
        // Index 1 before walking; ChangeOmaeScale picks 0 while dragged and 1 to 3 when released.
        mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;

        mBoy = KyUtil.FindSibling( gameObject, "boy" );
        mGirl = KyUtil.FindSibling( gameObject, "girl" );
        mStateManager.ChangeState( CheckOmaeMotion );
    }

    /// <summary>
    /// Updates the core.
    /// </summary>
    protected override void UpdateCore()
    {
        mStateManager.Execute();
    }

    /// <summary>
    /// おばの表情、良い感じ方向転換
    /// </summary>
    private int CheckOmaeMotion()
    {
        switch (mState)
        {
            case NONE_STATE:
                //カーテンが動いている間の、おばのサイズ変更処理
                ChangeOmaeScale();
                UpdateOmaeZPosition();
                break;

            //おばが転換する際
            case PREPARE_STATE:
                ChangeOmaeScale();
                CheckPrepareMotion();
                UpdateOmaeZPosition();
                break;

            //子供が移動している間
            case WALKING_STATE:
                ChangeOmaeScale();
                CheckChildrenMoveState();
                UpdateOmaeZPosition();
                break;

            //演出終了
            case FINISH_STATE:
                // FINISH_STATE no longer applies input or rescaling; it requests frame 5000 on
                // each pass.
                CommandManager.MoveFrame (5000, 1);
                break;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// 高さ表すのは足元の箇所
    /// </summary>
    /// <returns>The character bottom.</returns>
    private float getObjectBottom(GameObject obj)
    {
        // Only the two walking sprites have a half height; any other name gives 0, so its bottom
        // is just its y.
        int half = 0;
        switch (obj.name)
        {
            case OMAE_WALKING_ID:
                half = OMAE_HALF_HEIGHT;
                break;
            case BOY_WALKING_ID:
                half = BOY_HALF_HEIGHT;
                break;
            default:
                break;
        }
        float scale = obj.transform.localScale.x; // x == y
        // Example: at the starting y of -95 the scale is (85 + 95) / 185 ≈ 0.97, so the feet are
        // at -95 - 134 × 0.97 ≈ -225.
        return obj.transform.localPosition.y - (half * scale);
    }
    private float getOmaeBottom()
    {
        return getObjectBottom(mOmae);
    }
    private float getChildrenBottom()
    {
        return getObjectBottom(mBoy);
    }

    /// <summary>
    /// Gets the new scale.
    /// </summary>
    /// <returns>The new scale.</returns>
    private float getObjectNewScale(GameObject obj)
    {
        float scale = 1.0f;
        switch (obj.name)
        {
            case OMAE_WALKING_ID:
                // Example: y -100 gives 185 / 185 = 1; y 55 gives 30 / 185 ≈ 0.16, which
                // getOmaeNewScale raises to 0.3.
                scale = (85 - obj.transform.localPosition.y) / 185.0f;
                break;
            // For the boy, y 15 gives 135 / 270 = 0.5. Names other than the two walking sprites
            // keep scale 1, and that includes the boy_left, boy_right and boy_center objects that
            // ChangeChildrenState can place in mBoy.
            case BOY_WALKING_ID:
                // BOY_MIN_Y がScale.x==1になる場所。
                scale = (BOY_MAX_Y - obj.transform.localPosition.y)
                        / (float)(BOY_MAX_Y - BOY_MIN_Y);
                break;
            default:
                break;
        }
        // Capped at 1 so sprites below the reference y never grow past full size.
        if (scale > 1.0f) scale = 1.0f;
        return scale;
    }
    //おばのサイズ
    private float getOmaeNewScale()
    {
        float scale = getObjectNewScale(mOmae);
        if (scale < 0.3f) scale = 0.3f;
        return scale;
    }
    //子供のサイズ
    private float getChildrenNewScale()
    {
        float scale = getObjectNewScale(mBoy);
        // The 0.4 floor takes over once the boy's y passes 150 - 0.4 × 270 = 42.
        if (scale < 0.4f) scale = 0.4f;
        return scale;
    }

    /// <summary>
    /// z座標の更新
    /// </summary>
    private void UpdateOmaeZPosition()
    {
        if (mIsStarted)
        {
            float omaeBottom = getOmaeBottom();
            float childrenBottom = getChildrenBottom();

            //z軸の書き換えはここのみ。
            float z = 10;
            // Feet are compared, not centres. When the sprite's feet are lower than the boy's it
            // gets z 4, otherwise 10; GoChildren places the children at z 5, so the two values
            // fall on either side of them.
            if (omaeBottom < childrenBottom)
            {
                z = 4;
            }
            mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, mOmae.transform.localPosition.y, z);
        }
    }

    /// <summary>
    /// おばの変更、表情選択
    /// </summary>
    private void ChangeOmaeScale()
    {
        if (mIsStarted)
        {
            // Input is polled only after DoWalkOmae has set mIsStarted.
            mInput.Update();
            if (mInput.InputState == KyInputDrag.State.TouchDown)
            {
                mIsWalkingOmae = true;
                mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 0;

                // Drag deltas are scaled to a tenth and both axes clamped to ±240; z is kept,
                // leaving UpdateOmaeZPosition as its only writer.
                mOmae.transform.localPosition
                    = new Vector3
                    (
                        Mathf.Clamp(mOmae.transform.localPosition.x + mInput.DeltaPosition.x * 0.1F, -240, 240),
                    Mathf.Clamp(mOmae.transform.localPosition.y + mInput.DeltaPosition.y * 0.1F, -240, 240),
                    mOmae.transform.localPosition.z
                    );
                elem.Play( "se_walk", true, 1f, 1f, 0 );
            }
            else
            {
                mIsWalkingOmae = false;
                SpriteTexAnim anim = mOmae.GetComponent<SpriteTexAnim>();

                //歩いたらおばの第一パターンはアニメーションしないから…
                int index = anim.FrameIndex;
                // The idle animation depends on the frame shown at release: frame 0 picks
                // animation 2, frame 1 picks 3, and any other frame picks 1.
                int animID = 1;
                if (index == 0)
                {
                    animID = 2;
                }
                else if (index == 1)
                {
                    animID = 3;
                }
                anim.AnimationIndex = animID;

                //止まったら流れている音も止める
                elem.Stop(0F);
            }
        }

        //移動中
        if (mIsWalkingOmae)
        {
            // mIsWalkingOmae was set from this frame's input above, so the limits and scaling
            // react in the same frame as the drag.
            float x = mOmae.transform.localPosition.x;
            float y = mOmae.transform.localPosition.y;
            float z = mOmae.transform.localPosition.z;

            //移動上限
            if (y >= OMAE_MAX_Y)
            {
                // Reaching the top snaps y to OMAE_MAX_Y, removes the KyDragControl component and
                // stops the animation before jumping to frame 4900 and entering FINISH_STATE.
                mOmae.transform.localPosition = new Vector3(x, OMAE_MAX_Y, z);
                KyDragControl ctrl = mOmae.GetComponent<KyDragControl>();
                Destroy(ctrl);
                SpriteTexAnim anim = mOmae.GetComponent<SpriteTexAnim>();
                anim.StopAnimation();
                mIsWalkingOmae = false;

                elem.Stop(0F);

                CommandManager.MoveFrame(4900, 1);
                mState = FINISH_STATE;
            }
            //移動下限
            else if (y < OMAE_MIN_Y)
            {
                // Held at the lower limit; the scale isn't recomputed on that frame.
                mOmae.transform.localPosition = new Vector3(x, OMAE_MIN_Y, z);
            }
            else
            {
                float scale = getOmaeNewScale();
                mOmae.transform.localScale = new Vector3(scale, scale, mOmae.transform.localScale.z);
            }
        }
    }

    /// <summary>
    /// 歩かせる。
    /// </summary>
    private void DoWalkOmae()
    {
        Vector3 pos = mOmae.transform.localPosition;
        mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 0;

        mState = PREPARE_STATE;
        mIsStarted = true;

        // 判定
        bool flag = true;
        // A queue of any other length is judged wrong without comparing its elements.
        if (mOrderQueue.Count == GOOD_DIRECTION.Length)
        {
            int [] directions = mOrderQueue.ToArray();
            for ( int i = 0; i < mOrderQueue.Count; ++i ) {
                if ( directions[i] != GOOD_DIRECTION[i] ) {
                    flag = false;
                    break;
                }
            }
        } else {
            flag = false;
        }

        // Result 3 for the exact order, 2 for any other non-empty queue, 1 when no turn was
        // queued; SetResult may still replace it with 0.
        if ( flag ) {
            mResult = 3;
        } else if ( mOrderQueue.Count >= 1 ) {
            mResult = 2;
        } else if ( mOrderQueue.Count == 0 ) {
            mResult = 1;
        }

        //動き重すぎないため
        mInput.UsingGetMouseButton = true;
    }

    /// <summary>
    /// 子供の動き方向変え(おばの方の動きでセーフラインによって方向付くことが決められる）
    /// </summary>
    /// <param name="orderText">The turn order, as a number.</param>
    private void ChangeChildrenState(string orderText)
    {
        // Positions are taken from the current pair before it is hidden so the replacement pair
        // appears in the same place.
        Vector3 pos = mBoy.transform.localPosition;
        Vector3 pos2 = mGirl.transform.localPosition;
        KyUtil.SetVisibleWithChildren(mBoy, false);
        KyUtil.SetVisibleWithChildren(mGirl, false);
        // int.Parse throws a FormatException for non-numeric text. A value of 1 selects the left
        // pair and 2 the right pair; any other number, 0 included, selects the centre pair.
        int order = int.Parse(orderText);
        string boyID = string.Empty;
        string girlID = string.Empty;
        switch (order) {
        case TURN_LEFT:
            boyID = "boy_left";
            girlID = "girl_left";
            break;
        case TURN_RIGHT:
            boyID = "boy_right";
            girlID = "girl_right";
            break;
        default:
            boyID = "boy_center";
            girlID = "girl_center";
            break;
        }
        mBoy = KyUtil.FindSibling (gameObject, boyID);
        mGirl = KyUtil.FindSibling (gameObject, girlID);
        mBoy.transform.localPosition = pos;
        mGirl.transform.localPosition = pos2;
        KyUtil.SetVisibleWithChildren(mBoy, true);
        KyUtil.SetVisibleWithChildren(mGirl, true);
    }

    /// <summary>
    /// おばの方向転換
    /// </summary>
    private void CheckPrepareMotion()
    {
        // Frame 2500 is used when the queue is empty or holds TURN_CENTER; left and right jump to
        // 2100 and 2300.
        int frameID = 2500;

        if (mOrderQueue.Count > 0) {
            // One turn is consumed per PREPARE_STATE pass, since mState returns to NONE_STATE
            // right after.
            int direction = mOrderQueue.Dequeue ();
            switch (direction) {
            case TURN_LEFT:
                frameID = 2100;
                break;
            case TURN_RIGHT:
                frameID = 2300;
                break;
            default:
                break;
            }
        }

        CommandManager.MoveFrame (frameID, 1);
        mState = NONE_STATE;
    }

    /// <summary>
    /// 子供の線より上に行く
    /// </summary>
    private void CheckChildrenMoveState()
    {
        // Accumulated from Time.deltaTime and reset after 0.2 seconds, so rescaling runs at most
        // five times a second while the movement below runs each frame.
        mElapsedTime += Time.deltaTime;

        Vector3 pos = mBoy.transform.localPosition;
        Vector3 pos2 = mGirl.transform.localPosition;
        Vector3 scl = mBoy.transform.localScale;

        if (mElapsedTime > CHILDREN_UPDATE_LATENCY) {//0.2秒ごと
            mElapsedTime = 0;

            // 大きさ更新
            if ((pos.y < BOY_MAX_Y)
                && (pos.y > BOY_MIN_Y))
            {
                // The girl takes the boy's scale so the pair stays the same size.
                float scale = getChildrenNewScale();
                mBoy.transform.localScale = new Vector3(scale, scale,  scl.z);
                mGirl.transform.localScale = new Vector3(scale, scale, scl.z);
            }
        }

        //線より上に行ったら終了するように。
        //斜めに動くよ
        if (pos.y < CHILDREN_MAX_Y)
        {
            // Movement is per frame, not per second: the boy steps 1/12 left and the girl 1/8
            // right, both 0.25 up. A child starting at y -140 therefore needs (45 + 140) / 0.25 =
            // 740 frames to stop.
            mBoy.transform.localPosition = new Vector3(pos.x - 1.0f/12.0f, pos.y + WEIGHT, pos.z);

        }
        else
        {
            // Once at CHILDREN_MAX_Y the position stops changing and the walk animation is stopped
            // on each pass.
            SpriteTexAnim boyAnim = mBoy.GetComponent<SpriteTexAnim>();
            boyAnim.StopAnimation();
        }

        if (pos2.y < CHILDREN_MAX_Y)
        {
            mGirl.transform.localPosition = new Vector3(pos2.x + 1.0f / 8.0f, pos2.y + WEIGHT, pos2.z);


        }
        else
        {
            SpriteTexAnim girlAnim = mGirl.GetComponent<SpriteTexAnim>();
            girlAnim.StopAnimation();
        }
    }

    /// <summary>
    /// 子供を歩かせる。
    /// </summary>
    private void GoChildren()
    {
        mBoy = KyUtil.FindSibling(gameObject, BOY_WALKING_ID);
        mGirl = KyUtil.FindSibling(gameObject, GIRL_WALKING_ID);
        // Both start below the stop line at z 5, between the two z values UpdateOmaeZPosition
        // uses.
        mBoy.transform.localPosition = new Vector3(130, -140, 5);
        mGirl.transform.localPosition = new Vector3(-120, -146, 5);
        mState = WALKING_STATE;
    }

    /// <summary>
    /// おばの左回転用に。
    /// </summary>
    private void OmaeTurnLeft()
    {
        // Enqueue order matters, because DoWalkOmae compares the queue element by element with
        // GOOD_DIRECTION.
        mOrderQueue.Enqueue(TURN_LEFT);
    }

    /// <summary>
    /// おばの右回転用に。
    /// </summary>
    private void OmaeTurnRight()
    {
        mOrderQueue.Enqueue(TURN_RIGHT);
    }

    /// <summary>
    /// 結果の放出。
    /// </summary>
    private void SetResult()
    {
        //子供の音止める
        elem.Stop(0F);

        // OMAE_MAX_Y - 1 is 54, and the top branch snaps y to 55, so only a sprite that reached
        // the top keeps mResult.
        if (mOmae.transform.localPosition.y <= OMAE_MAX_Y - 1)
        {
            mResult = 0;
        }

        CommandManager.SetVariable("result", mResult);
    }
}
