/*
 * Drives the man who enters from the right in this waiting-line scene through a chain of state
 * methods, run once per update by a KyStateManager. He grows in and slides to a spot, then waits
 * until the scene variable "omaestate" lets him step up. After that he keeps checking for overlap
 * with the sibling "omae" object. On overlap he is shoved aside, writes "result", flashes one of
 * two reaction objects for half a second and returns to waiting. Each state method branches on
 * mState.Sequence, which it increments to reach its next step, while RightManState exposes the
 * current phase to other code and OnFinish ends the cycle.
 */
using UnityEngine;

/// <summary>
/// [howtowait] 5話 右からのおじさんの挙動をコントロールする
/// </summary>
public class KyHowToWaitRightMan : KyScriptObject
{
    /// <summary>
    /// Values compared against the float scene variable "omaestate"; only OneStepLeft (1) and Free
    /// (3) let the man move up a place.
    /// </summary>
    public enum OmaeState
    {
        Waiting,
        OneStepLeft,
        OneStepRight,
        Free,
    }

    /// <summary>
    /// Phase reported through RightManState. The wait state reports LineUp, and the line-up state
    /// only ever sets WaitingBehind, so it keeps the previous value while he slides.
    /// </summary>
    public enum ManState
    {
        Enter,
        WaitingBehind,
        LineUp,
    }

    /// <summary>
    /// おじさん本体への参照
    /// </summary>
    GameObject mSubMan;

    /// <summary>
    /// おまえへの参照
    /// </summary>
    GameObject mOmae;

    /// <summary>
    /// 衝突方向
    /// </summary>
    CollisionDir mCollisionDir;

    // 経過時間
    float mElapsedTime = 0.0f;

    /// <summary>
    /// 凍結オブジェクト
    /// </summary>
    GameObject mOh;

    /// <summary>
    /// 凍結オブジェクト
    /// </summary>
    GameObject mAh;

    /// <summary>
    /// 右男の状態を表します
    /// </summary>
    public ManState RightManState
    {
        get { return manState; }
    }

    /// <summary>
    /// 右男の状態です
    /// </summary>
    ManState manState;

    /// <summary>
    /// 方向を表します
    /// </summary>
    private enum CollisionDir
    {
        /// <summary>
        /// Sign used both to push the man on a hit and to place the reaction object. Left (-1)
        /// means he was to the right of omae, so subtracting -1 * 50 moves him 50 further right.
        /// </summary>
        Left = -1,
        Right = 1,
    }

    /// <summary>
    /// 状態管理
    /// </summary>
    KyStateManager mState = new KyStateManager();

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Start()
    {
        // mSubMan receives the movement animation and the tweens below, while the sprite index
        // changes and the tween-finished checks act on this object.
        base.Start();

        // 兄弟 "rightman" オブジェクトを検索
        mSubMan = KyUtil.FindSibling(this.gameObject, "rightman");

        // 動いてるようなアニメーションを付加
        mSubMan.AddComponent<KyAnimWhenMove>();

        // スタートはまじめな人！
        this.mState.ChangeState(StateManEnter);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    protected override void UpdateCore()
    {
        // Runs the current state method once per update; Start must already have set the first
        // state.
        mState.Execute();
    }

    /// <summary>
    /// おじさん登場する人
    /// </summary>
    /// <returns></returns>
    private int StateManEnter()
    {
        this.manState = ManState.Enter;

        // omae is looked up only once here; the later states use mOmae without a null check and
        // depend on this lookup having run.
        if (mOmae == null)
        {
            //おまえへの参照も取得しておく
            mOmae = KyUtil.FindSibling(this.gameObject, "omae");
        }

        //座標がおまえと被っていて、まだduoriyaendayoを喋っていなければ、「おまえにぶつかっているとき用」のフレームに飛ばす
        Vector3 loc_check = this.transform.localPosition - mOmae.transform.localPosition;

        // The overlap box is |dx| < 50 and |dy| < 15 in local units, e.g. dx = 30, dy = -10
        // triggers it. While "omaecollied" stays 0, this jump is issued again on every update that
        // overlaps.
        if ((CommandManager.GetVariable("omaecollied") == 0) && loc_check.x > -50 && loc_check.x < 50 && loc_check.y > -15 && loc_check.y < 15)
        {
            CommandManager.MoveFrame(EventNo._6000_00, 0);
        }

        // おおきくあらわれる
        if (mState.Sequence == 0)
        {
            // The tween goes on mSubMan, starting from this object's world position and ending at
            // local (55, 125) with mSubMan's own z; 350 / 60 gives about 5.83 seconds of script
            // time.
            KyTweener tweener = mSubMan.AddComponent<KyTweener>();

            // Zは弄らない
            tweener.IgnoreZ = true;

            // 突き動かされたら自殺
            tweener.AutoDestroy = true;

            // 移動元座標はスプライト本人から
            tweener.StartPosition = this.transform.position;

            // 使用フラグ
            tweener.UseFlag = KyTweener.UseFlags.UsePosition;

            // 移動先座標
            tweener.EndPosition = new Vector3(55,
                                              125f,
                                              mSubMan.transform.localPosition.z
                                              );

            // 再生時間
            tweener.Duration = 350.0f / 60.0f;

            // スクリプトによる時間経過
            tweener.UseScriptTime = true;

            // この人: ちとおおきい....
            KySpriteAnimation anim = this.GetComponent<KySpriteAnimation>();

            // Index 2 is the sprite used while entering; step 1 switches back to index 0 once the
            // tween is gone.
            if (anim != null)
            {
                anim.AnimationIndex = 2;
            }

            // Advances to the waiting step, so the tween is created only once.
            mState.Sequence++;
        }




        // 待機状態を継続させる
        else if (mState.Sequence == 1)
        {
            // ティーウィーンの情報を取得して、時間が経つと終了するようにする
            if ( this.GetComponent<KyTweener>() == null )
            {
                //歩行者__04_00　表示
                GetComponent<KySpriteAnimation>().AnimationIndex = 0;

                // 待機状態に移行する
                this.mState.ChangeState(this.StateManLineUp);
            }
        }

        // Every state method in this class returns 0.
        return 0;
    }

    /// <summary>
    /// おじさん平然と並ぶ
    /// </summary>
    /// <returns></returns>
    private int StateManLineUp()
    {

        //座標がおまえと被っていたら、「おまえにぶつかっているとき用」のフレームに飛ばす
        Vector3 loc_check = this.transform.localPosition - mOmae.transform.localPosition;

        // The same overlap jump as in the entry state, repeated on each update while he lines up.
        if ( (CommandManager.GetVariable("omaecollied") == 0) && loc_check.x > -50 && loc_check.x < 50 && loc_check.y > -15 && loc_check.y < 15 )
        {
            CommandManager.MoveFrame(EventNo._6000_00, 0);
        }

        // Read on every update; the OmaeState values are compared as floats.
        float omaestate = CommandManager.GetVariable("omaestate");

        // スライドして次の行にうつる
        if (mState.Sequence == 0)
        {
            // When omae has stepped left or is free, he slides to local (55, 50) over about 0.67
            // seconds with sprite index 1. Otherwise he stays put, reports WaitingBehind and
            // checks again on the next update.
            if ( omaestate == (float)OmaeState.OneStepLeft || omaestate == (float)OmaeState.Free )
            {

                //右おじさんが移動する
                KyTweener tweener = mSubMan.AddComponent<KyTweener>();

                // Zは弄らない
                tweener.IgnoreZ = true;

                // 突き動かされたら自殺
                tweener.AutoDestroy = true;

                // 移動元座標はスプライト本人から
                tweener.StartPosition = this.transform.position;

                // 使用フラグ
                tweener.UseFlag = KyTweener.UseFlags.UsePosition;

                // 移動先座標
                tweener.EndPosition = new Vector3(55,
                                                  50f,
                                                  mSubMan.transform.localPosition.z
                                                  );

                // 再生時間
                tweener.Duration = 0.6666666666666666f;

                // スクリプトによる時間経過
                tweener.UseScriptTime = true;

                //たたなみにたっているわれわれ_3__4_00
                GetComponent<KySpriteAnimation>().AnimationIndex = 1;


                mState.Sequence++;
            }
            else
            {
                this.manState = ManState.WaitingBehind;
            }
        }
        else if (mState.Sequence == 1)
        {
            // ティーウィーンの情報を取得して、時間が経つと終了するようにする
            if ( this.GetComponent<KyTweener>() == null )
            {
                //歩行者__04_00　表示
                GetComponent<KySpriteAnimation>().AnimationIndex = 0;

                // 凍結オブジェクトを作り、
                this.mOh = CommandManager.CreateKyObject("ohl", "howtowait/howtowait_05_04");
                // Both reaction objects are created here, before the wait state, because
                // StateManCollied positions and shows them and can only be reached from
                // StateManWait.
                this.mAh = CommandManager.CreateKyObject("ahl", "howtowait/howtowait_05_05");

                // 待機状態に移行する
                this.mState.ChangeState(this.StateManWait);
            }
        }

        return 0;
    }

    /// <summary>
    /// おじさん待機する
    /// </summary>
    /// <returns></returns>
    private int StateManWait()
    {

        this.manState = ManState.LineUp;

        // おまえとの距離を測る
        if (mState.Sequence == 0)
        {
            // もしキーフレーム移動がまだ完了していないのならば、
            if (this.GetComponent<KyAnimWhenMove>() != null)
            {
                // 無条件で止める
                Destroy(this.GetComponent<KyAnimWhenMove>());
            }

            // Removes any KyAnimWhenMove on this object before the overlap checks begin on the
            // next update.
            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            // おまえとの距離をおしらべする
            Vector3 loc = this.transform.localPosition - mOmae.transform.localPosition;

            // もし当たっているのならば、
            if (loc.x > -50 && loc.x < 50 && loc.y > -15 && loc.y < 15)
            {
                // まずは、衝突方向を決めて、
                if (loc.x > 0)
                {
                    // A man to the right of omae (loc.x > 0) gives Left; anything else, including
                    // loc.x = 0, gives Right. The push then moves x by -dir * 50 and y by three
                    // times the vertical gap, clamped to [-50, 240]. For example, loc = (20, 10)
                    // at y = 100 gives Left, x grows by 50 and y becomes 130, leaving the overlap
                    // box.
                    this.mCollisionDir = CollisionDir.Left;
                }
                else
                {
                    this.mCollisionDir = CollisionDir.Right;
                }

                // 横をぶつける
                this.transform.localPosition = new Vector3(this.transform.localPosition.x - (int)this.mCollisionDir * 50, Mathf.Clamp(this.transform.localPosition.y + loc.y * 3, 0 + 240 - 290, 0 + 240 + 0), this.transform.localPosition.z);

                // ぶつかってしまったのフレームに移動する
                this.mState.ChangeState(StateManCollied);
            }
        }

        return 0;
    }

    /// <summary>
    /// おじさん集まる
    /// </summary>
    /// <returns></returns>
    private int StateManCollied()
    {
        // まずは衝突
        if (mState.Sequence == 0)
        {
            // 結果を左に置き換えて、
            if (GameEngine.GameMode == KyConst.GameMode.Normal)
            {
                // Result is 0 in Normal mode and 3 in any other mode.
                CommandManager.SetVariable("result", 0);
            }
            // 結果を右に置き換える
            else
            {
                CommandManager.SetVariable("result", 3);
            }

            // Plays the hit sound, then sets sprite 3 and calls Update directly so that frame is
            // applied on this update.
            KyAudioManager.Instance.PlayOneShot("se_doortrapped");

            // 肩を手で押さえる
            this.GetComponent<KySpriteAnimation>().AnimationIndex = 3;

            // 即時update
            this.GetComponent<KySpriteAnimation>().Update();

            // 右から来た場合は、向きを反転させる
            if (this.mCollisionDir == CollisionDir.Right)
            {
                // Mirrors the sprite for a hit on the Right side. The identical flip after half a
                // second undoes it, so the scale returns to its original sign.
                Vector3 scale = this.transform.localScale;
                scale.x *= -1;
                this.transform.localScale = scale;
            }

            // どっちのオブジェクトを表示するのかランダムでやる
            if (Random.Range(0, 2) == 0)
            {
                // オブジェクトを移動
                mOh.transform.localPosition = this.transform.localPosition + new Vector3((int)this.mCollisionDir * 50, +100);
                // Z値代入
                Vector3 localPos = mOh.transform.localPosition;
                // The two-argument Vector3 offset adds 50 * dir in x, which lies on omae's side of
                // the man, and 100 in y. z is then forced to 0 whatever the man's z. The random
                // pick above (0 or 1, upper bound excluded) chooses this object or mAh with even
                // odds.
                localPos.z = 0;
                mOh.transform.localPosition = localPos;
                //可視化
                KyUtil.SetVisibleWithChildren(mOh, true);
            }
            else
            {
                // オブジェクトを移動
                mAh.transform.localPosition = this.transform.localPosition + new Vector3((int)this.mCollisionDir * 50, +100);
                // Z値代入
                Vector3 localPos = mAh.transform.localPosition;
                localPos.z = 0;
                mAh.transform.localPosition = localPos;
                // 表示
                KyUtil.SetVisibleWithChildren(mAh, true);
            }

            // 経過時間をクリアして、
            mElapsedTime = 0;
            // mElapsedTime is zeroed here so the half-second count starts at the hit.
            mState.Sequence++;
        }
        // 0.5秒経つまではここで待機
        else if (mState.Sequence == 1)
        {
            // 経過時間を加算
            mElapsedTime += this.DeltaTime;

            // もし 0.5秒経過しているのならば、
            if (mElapsedTime >= 0.5)
            {
                // 凍結オブジェクトを隠して、
                KyUtil.SetVisibleWithChildren(mOh, false);
                // Both objects are hidden, so it does not matter which one was shown.
                KyUtil.SetVisibleWithChildren(mAh, false);

                // 右から来た場合は、向きを反転させる
                if (this.mCollisionDir == CollisionDir.Right)
                {
                    Vector3 scale = this.transform.localScale;
                    scale.x *= -1;
                    this.transform.localScale = scale;
                }

                // 元のスプライトに戻す
                this.GetComponent<KySpriteAnimation>().AnimationIndex = 0;

                // 待機アニメーションに切り替える
                this.mState.ChangeState(this.StateManWait);
            }
        }

        return 0;
    }

    /// <summary>
    /// 状態の更新を終了します
    /// </summary>
    public void OnFinish()
    {
        // Clears the current state by passing null; other code can call this to stop the enter,
        // line-up, wait and collide cycle.
        this.mState.ChangeState(null);
    }
}
