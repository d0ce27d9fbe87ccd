/*
 * Moves this object and its sibling "kano" as a pair between seat slots at x -145, -56, 30, 116
 * and 204. StateOmaeEnter tweens this object in to x 116 and gives both sprites animation index 2.
 * OnBeginDrag, OnSitDown and OnStandUp swap the KyStateManager state. The new state handles the
 * drag, snaps this object to a slot with kano sent to a neighbouring one, or sets both to standing
 * heights. Motion uses KyTweener components set to AutoDestroy, and the states treat a missing
 * KyTweener as a finished move. OnFinish reads final positions, animation index 0, mIsSitOnLap and
 * mHasMove to write "result" and sometimes "secret".
 */
using UnityEngine;

/// <summary>
/// 10話の膝に座った親のこと処理する。
/// </summary>
public class KySitpositionOmae : KyScriptObject
{
    private GameObject mKano;
    /// <summary>
    /// True when the last sit snapped this object to x 30, 116 or 204; in OnFinish it overrides
    /// every other result.
    /// </summary>
    private bool mIsSitOnLap;
    /// <summary>
    /// Set by the first drag and never cleared; OnFinish uses it when neither sprite shows index 0.
    /// </summary>
    private bool mHasMove;

    private KyStateManager mState = new KyStateManager();

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        mKano = KyUtil.FindSibling(gameObject, "kano");
        mState.ChangeState(StateOmaeEnter);
    }
    /// <summary>
    /// Updates the core.
    /// </summary>
    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// 登場演出から操作可能になる
    /// </summary>
    /// <returns>The omae enter.</returns>
    private int StateOmaeEnter()
    {
        //収まる位置に移動・かのの右にいてはみ出すならかのの移動位置に
        float jarasu_KanoPos = mKano.transform.localPosition.x - transform.localPosition.x;
        //かのの色変わる幅の部分
        if (jarasu_KanoPos > 87)
        {
            // Keeps kano no more than 87 to the right: with this object at 116 and kano at 250,
            // the difference is 134, so kano moves to x 203, y -35.
            mKano.transform.localPosition = new Vector3(transform.localPosition.x + 87, -35, 0);
        }

        //移動
        if(mState.Sequence==0)
        {
            // Duration scales with distance over 90, so entering from x 26 to 116 takes 0.7
            // seconds.
            OmaeTweener(116f, 0.7f);
            mState.Sequence++;
        }
        //登場終了
        else if (mState.Sequence == 1)
        {
            // AutoDestroy removes the tweener when it ends, so its absence means the entrance is
            // done.
            if (GetComponent<KyTweener>() == null)
            {
                GetComponent<KySpriteAnimation>().AnimationIndex = 2;
                mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            // Sequence 2 keeps re-applying kano's index 2 each frame until another state replaces
            // this one.
            mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
        }
        return 0;
    }

    /// <summary>
    /// 移動中の動きを描く。
    /// </summary>
    /// <returns>The on begin drag.</returns>
    private int StateOnBeginDrag()
    {
        //今動かしている人
        if (GetComponent<KyDragControl>()!=null)
        {
            // While this object carries a KyDragControl, the move animation runs on both sprites,
            // and kano is kept within 87 on whichever side it is.
            GetComponent<KyAnimWhenMove2>().EnableUpdate = true;
            mKano.GetComponent<KyAnimWhenMove2>().EnableUpdate = true;

            //かのの色変わる周りの部分に入られたらくっつく
            float jarasu_KanoPos = mKano.transform.localPosition.x - transform.localPosition.x;
            if (Mathf.Abs(jarasu_KanoPos) > 87)
            {
                if (jarasu_KanoPos > 0)
                {
                    mKano.transform.localPosition = new Vector3(transform.localPosition.x +87, -35, 0);
                }
                else
                {
                    mKano.transform.localPosition = new Vector3(transform.localPosition.x -87, -35, 0);
                }
            }
        }
        //動かしていない人のスプライトアニメーション直るまで
        else
        {
            // Without a drag control, each sprite settles on index 4 if its last move was to the
            // right or 2 if to the left; other indices are left unchanged.
            KyAnimWhenMove2 anmMove2 = GetComponent<KyAnimWhenMove2>();
            if (anmMove2.AnimationIndex == anmMove2.AnimationIndexWhenMovedRight)
            {
                GetComponent<KySpriteAnimation>().AnimationIndex = 4;
            }
            else if (anmMove2.AnimationIndex == anmMove2.AnimationIndexWhenMovedLeft)
            {
                GetComponent<KySpriteAnimation>().AnimationIndex = 2;
            }

            KyAnimWhenMove2 anmMove2_1 = mKano.GetComponent<KyAnimWhenMove2>();
            if (anmMove2_1.AnimationIndex == anmMove2_1.AnimationIndexWhenMovedRight)
            {
                mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
            }
            else if (anmMove2_1.AnimationIndex == anmMove2_1.AnimationIndexWhenMovedLeft)
            {
                mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
            }

            // A null state stops this method from running until a callback sets a new one.
            mState.ChangeState(null);
        }

        return 0;
    }

    /// <summary>
    /// 操作が終了する時の動き
    /// </summary>
    /// <returns>The on sit down.</returns>
    private int StateOnSitDown()
    {
        //音
        if (mState.Sequence == 0)
        {
            KyAudioManager.Instance.PlayOneShot("se_sit");

            // Slot boundaries: up to -100 gives -145, up to -13 gives -56, up to 73 gives 30, up
            // to 160 gives 116, and above that 204. For example, x 50 snaps to 30 with mIsSitOnLap
            // set.
            float x = 0; //おばは
            mIsSitOnLap = false;
            //左
            if(transform.localPosition.x <= -100)
            {                
                x = -145;
                OmaeTweener(-145, 0.5f);
            }else if(transform.localPosition.x > -100&& transform.localPosition.x <= -13)
            {                
                x = -56;
                OmaeTweener(-56, 0.5f);
            }else if(transform.localPosition.x > -13 && transform.localPosition.x <= 73)
            {
                x = 30;
                mIsSitOnLap = true;
                OmaeTweener(30,0.5f);
            }
            else if(transform.localPosition.x > 73 && transform.localPosition.x <= 160)
            {
                x = 116;
                mIsSitOnLap = true;
                OmaeTweener(116, 0.5f);
            }
            else if(transform.localPosition.x > 160)
            {
                x = 204;
                mIsSitOnLap = true;
                OmaeTweener(204, 0.5f);
            }

            //かのの位置
            if (x == (-145))
            {
                // Kano goes to a neighbouring slot: -145 and -56 pair with each other, and 204
                // sends it to 116. For 30 or 116 it goes to the side it was already on, so this
                // object at 116 with kano at 150 sends kano to 204.
                KanoTweener(-56f, 0.5f);
            }else if(x == (-56))
            {
                KanoTweener(-145f, 0.5f);
            }else if(x == 30)
            {
                KanoTweener((mKano.transform.localPosition.x <= 30) ? -56:116, 0.5f);
            }else if(x == 116)
            {
                KanoTweener((mKano.transform.localPosition.x <= 116) ? 30:204, 0.5f);
            }
            else if(x == 204)
            {
                KanoTweener(116f, 0.5f);
            }

            // Advancing keeps the sound and snap from repeating; sequence 1 then runs each frame
            // until another state replaces it.
            mState.Sequence++;
        }
        //対話イベント
        else if(mState.Sequence == 1)
        {
            // Heights are set only once both tweens have ended; a tween that was never added
            // counts as ended.
            if (GetComponent<KyTweener>() == null 
            && mKano.GetComponent<KyTweener>() == null)
            {
                // Slots from x 30 rightward use different heights: this object rises to y -15
                // there, and kano sits at -30 there or -40 further left.
                if (transform.localPosition.x >= 30)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, -15, 0);
                }
                //表示とか
                GetComponent<KySpriteAnimation>().AnimationIndex = 0;

                if (mKano.transform.localPosition.x >= 30)
                {
                    mKano.transform.localPosition = new Vector3(mKano.transform.localPosition.x, -30, 0);
                }
                else
                {
                    mKano.transform.localPosition = new Vector3(mKano.transform.localPosition.x, -40, 0);
                }

                mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
            }
            else if( GetComponent<KyTweener>() == null )
            {
                // When only this object's tween has ended, it shows index 1 until kano arrives.
                GetComponent<KySpriteAnimation>().AnimationIndex = 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 立ち上がった時の表情と高さを変える。
    /// </summary>
    /// <returns>The on stand up.</returns>
    private int StateOnStandUp()
    {
        //表情と高さを変える
        GetComponent<KySpriteAnimation>().AnimationIndex = 1;
        // Standing heights: this object returns to y -30 from x 30 rightward, and kano goes to -35
        // there or -30 further left.
        if (transform.localPosition.x >= 30)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, -30, 0);
        }
        mKano.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
        if (mKano.transform.localPosition.x >= 30)
        {
            mKano.transform.localPosition = new Vector3(mKano.transform.localPosition.x, -35, 0);
        }
        else
        {
            mKano.transform.localPosition = new Vector3(mKano.transform.localPosition.x, -30, 0);
        }

        mState.ChangeState(null);

        return 0;
    }

    /// <summary>
    /// おばの右左移動のこと
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="d">The d coordinate.</param>
    private void OmaeTweener(float x, float d)
    {
        // No tween is added when already at the target, so states waiting for a missing KyTweener
        // proceed at once.
        if (transform.localPosition.x != x)
        {
            KyTweener tween = gameObject.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UsePosition;
            tween.StartPosition = transform.localPosition;
            tween.EndPosition = new Vector3(x, -30, 0);
            // Duration is d times distance over 90: moving from -56 to 116 with d 0.5 takes 0.5 ×
            // 172 / 90 ≈ 0.96 seconds. The end point also fixes y at -30 and z at 0.
            tween.Duration = d * (Mathf.Abs(transform.localPosition.x - x) / 90);
            tween.UseScriptTime = true;
        }
    }

    /// <summary>
    /// かのの右左移動のこと
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="d">The d coordinate.</param>
    private void KanoTweener(float x, float d)
    {
        if (mKano.transform.localPosition.x != x)
        {
            KyTweener tween = mKano.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UsePosition;
            tween.StartPosition = mKano.transform.localPosition;
            tween.EndPosition = new Vector3(x, -35, 0);
            // Same timing rule as OmaeTweener, but kano ends at y -35.
            tween.Duration = d * (Mathf.Abs(mKano.transform.localPosition.x - x) / 90);
            tween.UseScriptTime = true;
        }
    }

    /// <summary>
    /// 掴んで動かすなら
    /// </summary>
    public void OnBeginDrag()
    {
        // Recorded before the state switch so OnFinish can tell whether any drag happened.
        mHasMove = true;
        mState.ChangeState(StateOnBeginDrag);

    }

    /// <summary>
    /// 操作終了により下ろさなきゃならんとか
    /// </summary>
    public void OnSitDown()
    {
        mState.ChangeState(StateOnSitDown);
    }

    /// <summary>
    /// 立ち上がる時
    /// </summary>
    public void OnStandUp()
    {
        mState.ChangeState(StateOnStandUp);
    }

    /// <summary>
    /// 分岐思考のときによる演出
    /// </summary>
    public void OnFinish()
    {
        //かのが左端に座っている時
        if (mKano.transform.localPosition.x == -145 
            && mKano.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
        {
            // Checks run in order and a later SetVariable replaces an earlier one. Kano at -145
            // showing index 0 gives 3, or 0 in Yomanai mode.
            CommandManager.SetVariable("result", 3);
            if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 0);
            }
        }
        else if (transform.localPosition.x == -145 
            && GetComponent<KySpriteAnimation>().AnimationIndex == 0)
        {
            // Otherwise, this object at -145 showing index 0 gives 2, or 1 in Yomanai mode.
            CommandManager.SetVariable("result", 2);
            if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 1);
            }
        }

        //運び直した場合
        if (GetComponent<KySpriteAnimation>().AnimationIndex != 0
            && mKano.GetComponent<KySpriteAnimation>().AnimationIndex != 0)
        {
            // When neither sprite shows index 0, the result is 1, or 0 if no drag ever happened.
            CommandManager.SetVariable("result", 1);
            if (!mHasMove)
            {
                CommandManager.SetVariable("result", 0);
            }
        }

        // A lap slot overrides everything above with 0, or 3 in Yomanai mode, and also sets
        // "secret" to 31. When no branch matches, "result" isn't written here.
        if (mIsSitOnLap)
        {
            CommandManager.SetVariable("result", 0);
            if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);
            }

            CommandManager.SetVariable("secret", 31);
        }
    }
}
