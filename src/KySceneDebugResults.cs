/*
 * Debug screen that shows the saved per-stage results of one of two intermission records as a grid
 * of numbers, each editable by tapping. GameMode picks the record and the layout before Start
 * runs. 0 uses IntermitData1 with 99 stage cells; any other value uses IntermitData2 with 49. Both
 * add one final cell that starts play. Start builds touch rectangles and text sprites in matching
 * index order, then StateMain2 maps each touch to a cell, cycles that result and redraws it.
 * Leaving by the return key or the play cell saves the record and changes scene.
 */
using UnityEngine;

//==============================================================

public class KySceneDebugResults : KyScene
{
    /// <summary>
    /// Write-only; must be set before Start, which sizes the arrays and positions the grid from it.
    /// </summary>
    public int GameMode
    {
        set { mGameMode = value; }
    }

    /// <summary>
    /// Hit area given to mInput, spanning x -240 to 240 and y -325 to 385; it is also drawn as a
    /// gizmo.
    /// </summary>
    private Rect mHitRect = new Rect( -240.0f, -325.0f, 480.0f, 710.0f );

    private KyStateManager mState = new KyStateManager();
    
    private KyInputDrag mInput = new KyInputDrag();

    private int mGameMode;

    /// <summary>
    /// Indexed by stage number. These hold one entry fewer than mTouchArea, whose last cell is the
    /// play cell.
    /// </summary>
    private GameObject[]   mTextObject;
    private Rect[]         mTouchArea;
    private SpriteTextCustom[] mSpriteText;

    private KySaveData.Intermit mIntermit;

    //--------------------------------------------------------------

    void Start()
    {
        if ( mGameMode == 0 )
        {
            mTouchArea = new Rect[99+1];
            mTextObject = new GameObject[99];
            mSpriteText = new SpriteTextCustom[99];

            mIntermit = KySaveData.IntermitData1;

            GameObject go = KyUtil.FindSibling( gameObject, "KySceneDebugResults(Clone)/gotoplay" );
            // Places the play object inside the last grid cell, which spans x 192 to 239 and y
            // -326 to -256 in this layout.
            go.transform.localPosition = new Vector3( 216.0f, -292.0f, -1.0f );
        }
        else
        {
            mTouchArea = new Rect[49+1];
            mTextObject = new GameObject[49];
            mSpriteText = new SpriteTextCustom[49];

            mIntermit = KySaveData.IntermitData2;

            GameObject go = KyUtil.FindSibling( gameObject, "KySceneDebugResults(Clone)/gotoplay" );
            // In the 50-cell layout the last cell spans x 192 to 239 and y 29 to 99, and the play
            // object sits inside it.
            go.transform.localPosition = new Vector3( 216.0f, 64.0f, -1.0f );
        }

        for ( int i=0; i<mTouchArea.Length/10; i++ )
        {
            for ( int j=0; j<10; j++ )
            {
                // Row 0 is the top row. Cells are 47 wide with a 1-unit gap and 70 tall with a
                // 1-unit gap per row. In layout 0, i = 9 and j = 2 give x = 2*48 - 240 = -144 and
                // y = 0 - 9 - 317 = -326; layout 1 shifts every cell up by 350.
                mTouchArea[i*10 + j].Set( j*47 + j - 240.0f, (mTouchArea.Length/10 - i - 1)*70 - i - 317.0f + mGameMode * 350.0f, 47.0f, 70.0f ); 
                // The final index, 99 or 49, is the play cell and gets no text.
                if ( i*10 + j != mTouchArea.Length - 1 )
                {
                    mTextObject[i*10 + j] = new GameObject(string.Format( "text{0:D2}", i*10 + j));
                    mTextObject[i*10 + j].transform.parent = transform;
                    
                    // Needs a font prefab object that is found by name in the scene.
                    mTextObject[i*10 + j].AddComponent<SpriteTextCustom>().FontPrefab = GameObject.Find("fontGrecoStd-DB");                    

                    mSpriteText[i*10 + j] = mTextObject[i*10 + j].GetComponent<SpriteTextCustom>();
                    mSpriteText[i*10 + j].FontColor = Color.black;
                    mSpriteText[i*10 + j].CharacterSize = new Vector2( 25.0f, 25.0f );
                    mSpriteText[i*10 + j].Text = "" + mIntermit.StageResults[i*10 + j];
                    mSpriteText[i*10 + j].renderer.enabled = true;
                    mSpriteText[i*10 + j].UpdateAll();
                    
                    // Each label sits 25 right and 23 up from its cell's lower-left corner.
                    mTextObject[i*10 + j].transform.localPosition = new Vector3( j*47 + j - 215.0f, (mTouchArea.Length/10 - i - 1)*70 - i - 294.0f + mGameMode * 350.0f, -1.0f );
                }
            }
        }
        
        mInput.HitRect = mHitRect;
        mState.ChangeState(StateEnter);
    }
    
    //--------------------------------------------------------------

    public override void Update()
    {
        if ( mState != null )
        {
            mState.Execute();
        }
    }
    
    //--------------------------------------------------------------

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        for ( int i=0; i<mTouchArea.Length/10; i++ )
        {
            for ( int j=0; j<10; j++ )
            {
                GizmosUtil.DrawRect( mTouchArea[i*10 + j] );
            }
        }

        Gizmos.color = Color.magenta;
        GizmosUtil.DrawRect( mHitRect );
    }

    //-------------
    
    private int StateEnter()
    {
        if ( mState.Sequence == 0 )
        {
            KyAudioManager.Instance.Stop( 2.0f );
            KySoftKeys.Instance.SetLabels( KySoftKeys.Label.Return, KySoftKeys.Label.None );
            KySoftKeys.Instance.SetGuiEnabled( false );

            ScreenFader.Main.FadeIn();

            ++mState.Sequence;
        }
        else
        if ( mState.Sequence == 1 )
        {
            if ( ScreenFader.Main.FadeRunning == false )
            {
                mState.ChangeState(StateMain);
            }
        }

        return 0;
    }

    //-------------
    
    private int StateLeave()
    {
        if ( mState.Sequence == 0 )
        {
            KySoftKeys.Instance.EnableSoftKeys(false);
            
            ScreenFader.Main.FadeOut();
            
            ++mState.Sequence;                
        }
        else
        if ( mState.Sequence == 1 )
        {
            if ( ScreenFader.Main.FadeRunning == false )
            {
                if ( mGameMode == 0 )
                {
                    // Whichever exit is taken, StageIndex is set to 100 or 50 before the record is
                    // saved.
                    mIntermit.StageIndex = 100;
                    KySaveData.Instance.Save( KySaveData.DataKind.Intermit1 );
                }
                else
                {
                    mIntermit.StageIndex = 50;
                    KySaveData.Instance.Save( KySaveData.DataKind.Intermit2 );
                }
                ChangeScene("KySceneGameTest");
            }
        }
        
        return 0;
    }

    //--------------

    private int StateLeaveToPlay()
    {
        if ( mState.Sequence == 0 )
        {
            KySoftKeys.Instance.EnableSoftKeys(false);
            
            ScreenFader.Main.FadeOut();
            
            ++mState.Sequence;                
        }
        else
        if ( mState.Sequence == 1 )
        {
            if ( ScreenFader.Main.FadeRunning == false )
            {
                if ( mGameMode == 0 )
                {
                    mIntermit.StageIndex = 100;
                    KySaveData.Instance.Save( KySaveData.DataKind.Intermit1 );
                }
                else
                {
                    mIntermit.StageIndex = 50;
                    KySaveData.Instance.Save( KySaveData.DataKind.Intermit2 );
                }

                KySceneGameMain sc = (KySceneGameMain)ChangeScene("KySceneGameMain");
                // The game starts in the mode whose record was just edited, by casting mGameMode.
                sc.GameMode = (KyConst.GameMode)mGameMode;
            }
        }
        
        return 0;
    }

    //--------------

    private int StateMain()
    {
        // Enables the soft keys once and hands over, leaving StateMain2 free to use Sequence for
        // touch handling.
        KySoftKeys.Instance.EnableSoftKeys(true);
        mState.ChangeState(StateMain2);
        
        return 0;
    }

    //--------------

    private int StateMain2()
    {
        // Checked every frame before the touch steps run. The record is saved here and again in
        // StateLeave.
        if ( KySoftKeys.Instance.SelectedButtonIndex == 0 )
        {
            KySoftKeys.Instance.ResetAllButtons();

            if ( mGameMode == 0 )
            {
                KySaveData.Instance.Save( KySaveData.DataKind.Intermit1 );
            }
            else
            {
                KySaveData.Instance.Save( KySaveData.DataKind.Intermit2 );
            }

            mState.ChangeState(StateLeave);
            return 0;
        }
        
        // Sequence 0 waits for a touch-down and 1 handles it once. Steps 2 to 20 ignore input for
        // about 19 frames, then the sequence returns to 0.
        if ( mState.Sequence == 0 )
        {
            mInput.Update();
            if ( mInput.InputState == KyInputDrag.State.TouchDown )
            {
                mState.Sequence = 1;
            }                        
        }
        else
        if ( mState.Sequence == 1 )
        {
            for ( int i=0; i<mTouchArea.Length/10; i++ )
            {
                for ( int j=0; j<10; j++ )
                {                
                    if ( i*10 + j != mTouchArea.Length - 1 && mTouchArea[i*10 + j].Contains(mInput.StartPosition) )
                    {                        
                        // Results cycle 0, 1, 2, 3 and wrap, so a cell showing 3 becomes 0.
                        mIntermit.StageResults[i*10 + j] = (byte)((mIntermit.StageResults[i*10 + j] + 1) % 4);
                        mSpriteText[i*10 + j].Text = "" + mIntermit.StageResults[i*10 + j];
                        mSpriteText[i*10 + j].UpdateAll();
                    }
                    else
                    if ( i*10 + j == mTouchArea.Length - 1 && mTouchArea[i*10 + j].Contains(mInput.StartPosition) )
                    {                        
                        // Set to the touch-area count, 100 or 50; StateLeaveToPlay writes the same
                        // value again before it saves.
                        mIntermit.StageIndex = mTouchArea.Length;
                        if ( mGameMode == 0 )
                        {
                            KySaveData.Instance.Save( KySaveData.DataKind.Intermit1 );
                        }
                        else
                        {
                            KySaveData.Instance.Save( KySaveData.DataKind.Intermit2 );
                        }
                        mState.ChangeState(StateLeaveToPlay);
                        return 0;
                    }
                }
            }
        
            mState.Sequence = 2;
        }
        else
        if ( mState.Sequence >= 2 && mState.Sequence < 20 )
        {
            mState.Sequence ++;
        }
        else
        if ( mState.Sequence == 20 )
        {
            mState.Sequence = 0;
        }
        
        return 0;
    }
}

//==============================================================
