/*
 * Drives one crossing for the sibling object named "omae". StateMoving waits 1.2 seconds, then
 * DoWalkOmae starts its walking animation and looping sound. From then on OmaeStateCheck runs each
 * frame: it shrinks the object as its y rises, moves it by the drag delta while a touch is down,
 * and otherwise lets it climb on its own. Releasing it left of x -48 with y between 0 and 41 swaps
 * in an "omae_secret" object and jumps to frame 5500; passing y 40 ends the walk as a success.
 * mIsWalkingOmae gates both the input handling and the mAcrossTime counter. SetResult turns that
 * time, mHasBooster and the "secret" variable into "result".
 */
using UnityEngine;

/// <summary>
/// 2話 信号渡るシーンのおば
/// </summary>
public class KySignal2 : KyScriptObject
{
    private GameObject mOmae;
    private float mElapsedTime;
    private bool mIsWalkingOmae;
    private GameObject mLight;
    private KyAudioElement elem;

    /// <summary>
    /// Seconds spent walking, added in UpdateCore; SetResult compares it with 7.
    /// </summary>
    private float mAcrossTime;
    /// <summary>
    /// True only while a drag is held; it decides when to swap between the two walking sounds.
    /// </summary>
    private bool mBoosterOn;
    /// <summary>
    /// Set on the first drag and never cleared, so SetResult can tell whether the object was ever
    /// dragged.
    /// </summary>
    private bool mHasBooster;
    private bool mAcrossSuccess;

    private KyStateManager mStateManager = new KyStateManager();
    private KyInputDrag mInput = new KyInputDrag();

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        elem = KyAudioManager.Instance.AudioElements[0];

        mOmae = KyUtil.FindSibling( gameObject, "omae" );

        mStateManager.ChangeState( StateMoving );
    }

    /// <summary>
    /// Updates the core.
    /// </summary>
    protected override void UpdateCore()
    {
        mStateManager.Execute();

        // マウス移動時間を毎フレーム加算
        if (mIsWalkingOmae)
        {
            // Added after Execute, so the frame in which DoWalkOmae starts the walk is counted and
            // the frame that stops it is not.
            mAcrossTime += DeltaTime;
        }

    }

    /// <summary>
    /// おばの移動チェック
    /// </summary>
    /// <returns>The moving.</returns>
    private int StateMoving()
    {
        mElapsedTime += DeltaTime;
        OmaeStateCheck();

        // Sequence 0 is the waiting phase; raising it after DoWalkOmae keeps the walk from being
        // restarted on later frames.
        if (mStateManager.Sequence == 0
            && mElapsedTime >= 1.2f)
        {
            DoWalkOmae();
            mStateManager.Sequence++;
        }

        return 0;
    }

    /// <summary>
    /// Updates the omae scale by location.
    /// </summary>
    private void updateOmaeScaleByLocation()
    {
        // Scale falls as the object moves up: y -75 gives (70 + 75) / 145 = 1, y 40 gives 30 / 145
        // ≈ 0.21, and anything above y 41 is held at 0.2. The z scale is set to 0.
        float newScale
            = Mathf.Clamp( ( 70 - mOmae.transform.localPosition.y ) / 145F, 0.2F, 1 );
        mOmae.transform.localScale = new Vector3( newScale, newScale, 0 );
    }

    /// <summary>
    /// おばに対する操作、信号動いてるかどうかなどのチェック
    /// </summary>
    private void OmaeStateCheck()
    {
        if (mIsWalkingOmae)
        {
            updateOmaeScaleByLocation();
            if (!CommandManager.PreviewMode)
            {
                mInput.Update();
            }

            //ドラッグ中
            if (mInput.InputState == KyInputDrag.State.TouchDown)
            {
                // Only the first frame of a drag switches to the "se_walk2" loop; later frames of
                // the same drag leave it playing.
                if (!mBoosterOn)
                {
                    mBoosterOn = true;
                    mHasBooster = true;

                    elem.Stop(0F);
                    elem.Play("se_walk2", true, 1.0F, 1.0F, 1.0F);
                }

                //おばの位置が40（信号の最上部）を超える事は無いのでチェック
                if (mOmae.transform.localPosition.y < 40)
                {
                    // Drag motion is scaled to a fifth, so a delta of (10, 5) moves the object (2,
                    // 1); once y is 40 or more the drag no longer moves it.
                    mOmae.transform.localPosition = mOmae.transform.localPosition + (mInput.DeltaPosition * 0.2f);
                }
            }
            else//ドラッグされていない
            {
                //成功判定
                if (mOmae.transform.localPosition.x < -48)
                {
                    // This branch is tested before the crossing check, so a release at x -60, y
                    // 40.5 goes here rather than to the success path below.
                    if (mOmae.transform.localPosition.y > 0)
                    {
                        if (mOmae.transform.localPosition.y < 41)
                        {
                            elem.Stop(0F);

                            // 歩き停止
                            mIsWalkingOmae = false;

                            // 必要な情報を保持しておく
                            var p = mOmae.transform.localPosition;

                            // 新しいおばを生成
                            var newOmae = CommandManager.CreateKyObject( "omae_secret", "signal2/signal2_04" );
                            // The position was read before Destroy so the replacement appears
                            // exactly where the dragged object was.
                            newOmae.transform.localPosition = p;

                            // 古いおばは削除
                            Destroy( mOmae );

                            KyUtil.SetVisibleWithChildren(newOmae, true);

                            // 演出シーケンスに飛ばし
                            CommandManager.MoveFrame( 5500, 0 );
                            CommandManager.SetVariable( "secret", 54 );
                            // Returning here skips the crossing and auto-move code for the
                            // destroyed object.
                            return;
                        }
                    }
                }

                //渡りきったので終了
                if ( mOmae.transform.localPosition.y > 40 )
                {
                    elem.Stop(0F);

                    //歩き終了
                    mIsWalkingOmae = false;
                    // Marking success lets SetResult choose among the crossing results; y is then
                    // snapped to exactly 40 with z 9.
                    mAcrossSuccess = true;
                    //歩かないとき用止める
                    mOmae.GetComponent<SpriteTexAnim>().Animations[1].Loop = SpriteTexAnim.AnimLoop.None;
                    mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, 40, 9);

                    mStateManager.Sequence++;
                }
                //まだ移動中なので自動で上に移動
                else
                {
                    // Automatic climb speed in units per second: 16 below y 0, 10 from there on.
                    float moveY = 16;
                    if (mOmae.transform.localPosition.y > 0)
                    {
                        moveY = 10;
                    }

                    mOmae.transform.Translate(new Vector3(0, moveY, 0) * DeltaTime);

                    //ブースター切る
                    if (mBoosterOn)
                    {
                        // When the drag ends, the booster flag is cleared and the normal "se_walk"
                        // loop resumes once.
                        mBoosterOn = false;
                        elem.Stop(0F);
                        elem.Play("se_walk", true, 1F, 1F, 1F);
                    }
                }
            }

        }
    }

    /// <summary>
    /// 歩かせる。
    /// </summary>
    private void DoWalkOmae()
    {
        // Animation index 1 is the walking animation whose loop is turned off at the crossing.
        mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
        mIsWalkingOmae = true;

        elem.Play("se_walk", true, 1F, 1F, 1F);
    }

    /// <summary>
    /// 信号の結果。
    /// </summary>
    private void SetResult()
    {
        //演出分岐用の変数
        int result = 0;

        // Any positive "secret" value leaves "result" at 0, as does a walk that never crossed.
        bool hasSecret
            = CommandManager.GetVariable( "secret" ) > 0 ? true : false;

        // Example: crossing after 6.5 seconds gives 3; after 9 seconds without any drag gives 1;
        // after 9 seconds with a drag gives 2.
        if ( !hasSecret && mAcrossSuccess )
        {
            DebugUtil.Log( "### mAcrossTime=" + mAcrossTime );
            // マウス移動が7秒未満で渡りきった → そこそこ幸せエンド
            if ( mAcrossTime < 7 )
            {
                result = 3;
            }
            //ブースター未出現 → 真・不幸せエンド  
            else if ( !mHasBooster )
            {
                result = 1;
            }
            //消滅せず渡れた→不幸せエンド  
            else
            {
                result = 2;
            }
        }
        CommandManager.SetVariable( "result", result );
    }
}
