/*
 * Runs a hammer-swing minigame. Each SwingHammer call plays a short swing pose and counts one
 * swing, and that count drives both a growing figure and the final score. Start looks up the
 * sibling face, hair and body variants and the 1sunboshi object, shows only variant 0 of each
 * group, and hands per-frame control to StateCheckDir through the state manager. SwingHammer arms
 * a timer that StateCheckDir runs down. When the timer expires the swing is counted, and ChangeBoy
 * tweens 1sunboshi larger and higher on every second swing up to eight. CheckResult reads the
 * final count and the game mode to play a sound and write the result variable.
 */
using UnityEngine;

public class Ky1boushi : KyScriptObject
{
    private GameObject[] mOmaeBody = new GameObject[2];
    private GameObject[] mOmaeFace = new GameObject[4];
    private GameObject[] mOmaeHair = new GameObject[3];
    private GameObject mBoushi;
    private KyStateManager mState = new KyStateManager();
    /// <summary>
    /// Seconds left in the current swing pose; OmaeMovement sets it and StateCheckDir reduces it
    /// each frame while a swing is active.
    /// </summary>
    private float mTime;
    /// <summary>
    /// Completed swings. Only StateCheckDir increments it, once per finished swing, and ChangeBoy
    /// and CheckResult branch on its value.
    /// </summary>
    private int swing_count;
    /// <summary>
    /// Length in seconds of every scale and position tween that ChangeBoy starts.
    /// </summary>
    private float scale_duration = 0.5f;
    private bool IsSwing = false;
    private bool IsSuccess = false;

    protected override void Start()
    {
        base.Start();

        for (int i = 0; i < 4; i++)
        {
            mOmaeFace[i] = KyUtil.FindSibling(gameObject, "omae_face" + i);
            KyUtil.SetVisibleWithChildren(mOmaeFace[i], false);
        }

        for (int i = 0; i < 3; i++)
        {
            mOmaeHair[i] = KyUtil.FindSibling(gameObject, "omae_hair" + i);
            KyUtil.SetVisibleWithChildren(mOmaeHair[i], false);
        }

        for (int i = 0; i < 2; i++)
        {
            mOmaeBody[i] = KyUtil.FindSibling(gameObject, "omae_body" + i);
            KyUtil.SetVisibleWithChildren(mOmaeBody[i], false);
        }

        mBoushi = KyUtil.FindSibling(gameObject,"1sunboshi");
        KyUtil.SetVisibleWithChildren(mBoushi, true);

        // Index 0 of each group is the starting look; ChangeBoy and CheckResult later swap face
        // and hair by hiding one index and showing another.
        KyUtil.SetVisibleWithChildren(mOmaeFace[0], true);
        KyUtil.SetVisibleWithChildren(mOmaeHair[0], true);
        KyUtil.SetVisibleWithChildren(mOmaeBody[0], true);


        mState.ChangeState(StateCheckDir);
    }
    protected override void UpdateCore()
    {
        mState.Execute();
    }
    /// <summary>
    /// Runs every frame. The time check comes before the decrement, so the swing pose shows on the
    /// first frame after SwingHammer. The swing ends on the first frame at which about 0.167 s of
    /// DeltaTime has been subtracted. Calling SwingHammer again mid-swing only restarts the timer,
    /// so overlapping calls count as a single swing.
    /// </summary>
    private int StateCheckDir()
    {
         if (IsSwing)
         {
             if (mTime > 0.0f)
             {
                 KyUtil.SetVisibleWithChildren(mOmaeBody[0], false);
                 KyUtil.SetVisibleWithChildren(mOmaeBody[1], true);
             }
             else
             {
                 // Clearing the flag here means the count and ChangeBoy run once per swing.
                 IsSwing = false;
                 KyUtil.SetVisibleWithChildren(mOmaeBody[0], true);
                 KyUtil.SetVisibleWithChildren(mOmaeBody[1], false);
                 swing_count++;
                 ChangeBoy();
             }
             mTime -= DeltaTime;
         }
        
        return 0;

    }
    /// <summary>
    /// Grows the figure on counts 2, 4, 6 and 8 and does nothing on any other count, so odd swings
    /// and swings past eight change nothing visible. Each step adds two self-destroying tweens that
    /// run together for scale_duration: one to the step's scale (0.3, 0.5, 0.7, 1.0) and one to its
    /// position, with y rising from -116 to 90. Start values are read from the transform at call
    /// time.
    /// </summary>
    private void ChangeBoy()
    {
        if (swing_count == 2)
        {
            KyTweener tween = mBoushi.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UseScale;
            tween.StartScale = mBoushi.transform.localScale;
            tween.EndScale = new Vector3(0.3f, 0.3f, 1f);
            tween.Duration = scale_duration;
            tween.UseScriptTime = true;

            KyTweener tween2 = mBoushi.AddComponent<KyTweener>();
            tween2.IgnoreZ = false;
            tween2.AutoDestroy = true;
            tween2.UseFlag = KyTweener.UseFlags.UsePosition;
            tween2.StartPosition = mBoushi.transform.localPosition;
            tween2.EndPosition = new Vector3(-111f, -116f, 10f);
            tween2.Duration = scale_duration;
            tween2.UseScriptTime = true;
        }
        else if (swing_count == 4)
        {
            KyUtil.SetVisibleWithChildren(mOmaeFace[0], false);
            KyUtil.SetVisibleWithChildren(mOmaeHair[0], false);

            KyUtil.SetVisibleWithChildren(mOmaeFace[1], true);
            KyUtil.SetVisibleWithChildren(mOmaeHair[1], true);

            KyTweener tween = mBoushi.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UseScale;
            tween.StartScale = mBoushi.transform.localScale;
            tween.EndScale = new Vector3(0.5f, 0.5f, 1f);
            tween.Duration = scale_duration;
            tween.UseScriptTime = true;

            KyTweener tween2 = mBoushi.AddComponent<KyTweener>();
            tween2.IgnoreZ = false;
            tween2.AutoDestroy = true;
            tween2.UseFlag = KyTweener.UseFlags.UsePosition;
            tween2.StartPosition = mBoushi.transform.localPosition;
            tween2.EndPosition = new Vector3(-110f, -54f, 10f);
            tween2.Duration = scale_duration;
            tween2.UseScriptTime = true;
        }
        else if (swing_count == 6)
        {
            KyUtil.SetVisibleWithChildren(mOmaeFace[1], false);
            KyUtil.SetVisibleWithChildren(mOmaeHair[1], false);

            KyUtil.SetVisibleWithChildren(mOmaeFace[2], true);
            KyUtil.SetVisibleWithChildren(mOmaeHair[2], true);

            KyTweener tween = mBoushi.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UseScale;
            tween.StartScale = mBoushi.transform.localScale;
            tween.EndScale = new Vector3(0.7f, 0.7f, 1f);
            tween.Duration = scale_duration;
            tween.UseScriptTime = true;
            
            KyTweener tween2 = mBoushi.AddComponent<KyTweener>();
            tween2.IgnoreZ = false;
            tween2.AutoDestroy = true;
            tween2.UseFlag = KyTweener.UseFlags.UsePosition;
            tween2.StartPosition = mBoushi.transform.localPosition;
            tween2.EndPosition = new Vector3(-107f, 4f, 10f);
            tween2.Duration = scale_duration;
            tween2.UseScriptTime = true;
        }
        else if (swing_count == 8)
        {
            KyUtil.SetVisibleWithChildren(mOmaeFace[2], false);

            KyUtil.SetVisibleWithChildren(mOmaeFace[3], true);

            KyTweener tween = mBoushi.AddComponent<KyTweener>();
            tween.IgnoreZ = false;
            tween.AutoDestroy = true;
            tween.UseFlag = KyTweener.UseFlags.UseScale;
            tween.StartScale = mBoushi.transform.localScale;
            tween.EndScale = new Vector3(1f, 1f, 1f);
            tween.Duration = scale_duration;
            tween.UseScriptTime = true;

            KyTweener tween2 = mBoushi.AddComponent<KyTweener>();
            tween2.IgnoreZ = false;
            tween2.AutoDestroy = true;
            tween2.UseFlag = KyTweener.UseFlags.UsePosition;
            tween2.StartPosition = mBoushi.transform.localPosition;
            tween2.EndPosition = new Vector3(-104f, 90f, 10f);
            tween2.Duration = scale_duration;
            tween2.UseScriptTime = true;
        }



    }
    private void OmaeMovement()
    {
        mTime = 0.167f;
        IsSwing = true;
    }

    public void SwingHammer()
    {
        OmaeMovement();
    }

    /// <summary>
    /// Maps the final count and game mode to a sound and the result variable. 0 swings gives 0 in
    /// Default and 1 in Yomanai. 1 to 3 gives 2, 4 or 5 gives 3 in Default and 0 in Yomanai, 6 or 7
    /// gives 2, and 8 or more gives 1 in Default and 3 in Yomanai. Where a branch tests the mode,
    /// any other mode plays the sound but sets no result. Example: five swings in Default plays
    /// jgl_fun and sets result to 3.
    /// </summary>
    public void CheckResult()
    {
        if (swing_count == 0)
        {
            KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");

            if (GameEngine.GameMode == KyConst.GameMode.Default)
            {
                KyUtil.SetVisibleWithChildren(mOmaeFace[0], false);
                // Face variant 3 is reused as a tilted face: it is moved to (130, 26) with its own
                // z kept and rotated 40 degrees.
                mOmaeFace[3].transform.localPosition = new Vector3(130.0f, 26.0f, mOmaeFace[3].transform.localPosition.z);
                mOmaeFace[3].transform.localRotation = Quaternion.Euler(0, 0, 40f);
                KyUtil.SetVisibleWithChildren(mOmaeFace[3], true);
                CommandManager.SetVariable("result", 0f);
            }
            else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 1f);
            }

        }
        else if (swing_count >= 1 && swing_count <= 3)
        {
            KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");

            // With 1 to 3 swings face variant 0 is still the one shown, since ChangeBoy first
            // swaps faces at four.
            KyUtil.SetVisibleWithChildren(mOmaeFace[0], false);
            mOmaeFace[3].transform.localPosition = new Vector3(130.0f, 26.0f, mOmaeFace[3].transform.localPosition.z); 
            mOmaeFace[3].transform.localRotation = Quaternion.Euler(0, 0, 40f);
            KyUtil.SetVisibleWithChildren(mOmaeFace[3], true);
            CommandManager.SetVariable("result", 2f);

        }
        else if (swing_count >= 6 && swing_count <= 7)
        {
            KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");

            // With six or seven swings face variant 2 is showing, so variant 3 replaces it where
            // it already stands, without being moved.
            KyUtil.SetVisibleWithChildren(mOmaeFace[2], false);
            KyUtil.SetVisibleWithChildren(mOmaeFace[3], true);
            CommandManager.SetVariable("result", 2f);
        }
        else if (swing_count >= 4 && swing_count <= 5)
        {
            KyAudioManager.Instance.PlayOneShot("jgl_fun");

            if (GameEngine.GameMode == KyConst.GameMode.Default)
            {
                CommandManager.SetVariable("result", 3f);
            }
            else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 0f);
            }
        }
        else if (swing_count >= 8)
        {
            KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");

            if (GameEngine.GameMode == KyConst.GameMode.Default)
            {
                CommandManager.SetVariable("result", 1f);
            }
            else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3f);
            }
        }
     
    }

}
