/*
 * Shows one category of titles as a paged button list. Start picks the heading frame and caption
 * from CollectionType, builds page 0 and hooks the list and scroll bar events. A small state
 * machine then fades in, waits for the return soft key and fades out. Every page rebuild and every
 * selection turns a category-local index into a position in the shared CollectionFlags and
 * AppellationIndexTable by adding mStartIndex, the summed lengths of the categories before this
 * one. Picking an unlocked title writes how it is earned into the comment text, while a locked one
 * leaves only the heading.
 */
using UnityEngine;
using System.Collections;
using System;

//==============================================================

public class KySceneCollectionList : KyScene
{
    /// <summary>
    /// Its integer value is both the index into AppellationLength and the number of earlier
    /// categories skipped when computing mStartIndex, so it must be set before Start runs.
    /// </summary>
    public KyCollectionIndexTable.CollectionType CollectionType;

    /// <summary>
    /// KySceneCollectionMenu replaces these with 9 and 6 for the two title categories. Slots beyond
    /// the category's length show empty labels.
    /// </summary>
    public int   ItemCountInPage = 6;
    public int   PageMax     = 5;

    public GuiScrollList MainList;
    public SpriteTextCustom NaviSprite;

    private KyStateManager mState = new KyStateManager();
    private int mPage = -1;
    private int mLastSelected = -1;
    /// <summary>
    /// Offset of this category's first entry in the shared flag and text tables; ChangePage
    /// recomputes it on every call.
    /// </summary>
    private int mStartIndex = -1;

    private GuiScrollBar mScrollBar;

    //--------------------------------------------------------------

    void Start()
    {
        KyUtil.AlignBottom( KyUtil.FindChild(gameObject, "page"),    74.0f );
        KyUtil.AlignBottom( KyUtil.FindChild(gameObject, "comment"), 210.0f );
        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            KyUtil.FindChild( gameObject, "scrollBar" ).transform.localPosition += new Vector3( 0.0f, 17.0f, 0.0f );
            KyUtil.AlignTop( KyUtil.FindChild(gameObject, "mode"), -10.0f );
        }        

        // The heading frame follows the category order, Kukiyomi 0 through Hellrhythm 4; any other
        // type keeps the sprite's current frame.
        KySpriteAnimation spr = KyUtil.GetComponentInChild< KySpriteAnimation >(gameObject, "mode/title");
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Kukiyomi )
        {
            spr.AnimationIndex = 0;
        }
        else
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Yomanai )
        {
            spr.AnimationIndex = 1;
        }
        else
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Stopwatch )
        {
            spr.AnimationIndex = 2;
        }
        else
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Wave )
        {
            spr.AnimationIndex = 3;
        }
        else
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Hellrhythm )
        {
            spr.AnimationIndex = 4;
        }
                
        // The two title categories share caption 21501 and the rest use 21502;
        // MainMenuButtonSelected restores the same bare caption when a locked entry is picked.
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Kukiyomi || CollectionType == KyCollectionIndexTable.CollectionType.Yomanai )
        {
            KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":" );
        }
        else
        {
            KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21502) + ":" );
        }
        
        mPage = 0;
        ChangePage( mPage );

        MainList.CreateList();
        MainList.ButtonSelected += MainMenuButtonSelected;
        MainList.SetGridPosition( -1 );
        MainList.SetGuiEnabled( false );

        mScrollBar = KyUtil.GetComponentInChild< GuiScrollBar >(gameObject, "scrollBar");
        mScrollBar.PageCount = PageMax;
        // PageChanged calls back into ChangePage, which rebuilds the list for the page the bar
        // reports.
        mScrollBar.PageChanged += ScrollBarPageChanged;
        mScrollBar.Page = mPage;

        // The states treat Sequence 0 as a one-time setup step and advance it themselves; Update
        // runs the current state once per frame.
        mState.ChangeState(StateEnter);
    }
    
    //--------------------------------------------------------------

    public override void Update()
    {
        mState.Execute();
    }

    //-------------
    
    private int StateEnter()
    {
        if ( mState.Sequence == 0 )
        {
            // Soft keys and the list stay disabled until the fade-in ends, so no selection can
            // arrive mid-fade.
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
            MainList.SetGuiEnabled(false);
            
            ScreenFader.Main.FadeOut();
            
            ++mState.Sequence;                
        }
        else
        if ( mState.Sequence == 1 )
        {
            if ( ScreenFader.Main.FadeRunning == false )
            {
                // Title categories go back to the collection menu, the other categories to the
                // extra menu.
                if ( CollectionType == KyCollectionIndexTable.CollectionType.Kukiyomi || CollectionType == KyCollectionIndexTable.CollectionType.Yomanai )
                {
                    ChangeScene("KySceneCollectionMenu");
                }
                else
                {
                    ChangeScene("KySceneCollectionExtraMenu");
                }
            }
        }

        return 0;
    }

    //-------------

    private int StateMain()
    {
        if ( mState.Sequence == 0 )
        {
            KySoftKeys.Instance.SetGuiEnabled(true);
            MainList.SetGuiEnabled(true);
            ++mState.Sequence;
        }
        else
        if ( mState.Sequence == 1 )
        {
            // Button 0 is the Return label set in StateEnter; it is reset so the same press is not
            // handled again.
            if ( KySoftKeys.Instance.SelectedButtonIndex == 0 )
            {
                KySoftKeys.Instance.ResetAllButtons();
                mState.ChangeState(StateLeave);
            }
        }

        return 0;
    }

    //--------------------------------------------------------------

    private void ChangePage( int page )
    {
        mPage = page;
        mStartIndex = 0;
        // Sums the lengths of every category with a lower enum value; for the category with value
        // 2, mStartIndex = AppellationLength[0] + AppellationLength[1].
        for ( int i=0; i<(int)CollectionType; i++ )
        {
            mStartIndex += KyCollectionIndexTable.AppellationLength[ i ];
        }
        
        ArrayList dataSet = new ArrayList();
        for ( int i=0; i<ItemCountInPage; i++ )
        {
            // Category-local index: with 9 per page, page 2 slot 3 gives 2*9+3 = 21, read from the
            // shared tables at mStartIndex + 21.
            int index = page * ItemCountInPage + i;
            string s = string.Empty;
            if ( index >= KyCollectionIndexTable.AppellationLength[ (int)CollectionType ] )
            {
                s = string.Empty;
            }
            else
            {
                DebugUtil.Log( "index=" + (mStartIndex + index) + " flags=" + KySaveData.RecordData.CollectionFlags[ mStartIndex + index ] );
                // Unlocked entries show their own title text and locked ones the shared text
                // 20061. The button keeps the local index so the selection handler can repeat the
                // lookup.
                s = (KySaveData.RecordData.CollectionFlags[ mStartIndex + index ] == true)
                    ? KyText.GetText(KyCollectionIndexTable.AppellationIndexTable[ mStartIndex + index ])
                    : KyText.GetText(20061);
            }

            dataSet.Add( new KyButtonLabeled.Data( index, s ) );
        }            
        MainList.DataSet = dataSet;
        MainList.CreateList();
        
        // Shown one-based: page 2 reads "3/6" when PageMax is 6.
        KyUtil.SetText( gameObject, "page/number", string.Format( "{0}/{1}", page+1, PageMax ) );
    }
    
    //--------------

    private Int32 ScrollBarPageChanged( System.Object sender )
    {
        ChangePage( mScrollBar.Page );
        MainList.UpdateList();
        MainList.SetGridPosition( -1 );
        
        return 0;
    }

    //-------------
    
    private Int32 MainMenuButtonSelected( System.Object sender )
    {
        KyButtonLabeled.Data data = (KyButtonLabeled.Data)MainList.SelectedButton.UserData;
        
        DebugUtil.Log( "mStartIndex=" + mStartIndex + " data.Index=" + data.Index + " flag=" + KySaveData.RecordData.CollectionFlags[ data.Index ] );
        
        MainList.SetGuiEnabled(true);
        MainList.SelectedButton.State = GuiButton.ButtonState.Up;     
        
        // data.Index is local to the category, so the flag is read at mStartIndex + data.Index. A
        // locked entry, or an empty slot past the category, only restores the bare caption and
        // returns without a sound.
        if ( data.Index >= KyCollectionIndexTable.AppellationLength[ (int)CollectionType ] || KySaveData.RecordData.CollectionFlags[ mStartIndex + data.Index ] == false )
        {
            if ( CollectionType == KyCollectionIndexTable.CollectionType.Kukiyomi || CollectionType == KyCollectionIndexTable.CollectionType.Yomanai )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":" );
            }
            else
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21502) + ":" );
            }
            return 0;
        }
                
        mLastSelected = data.Index;

        // The cursor sound plays only while StateMain is current.
        if ( mState.State == StateMain )
        {
            KyAudioManager.Instance.PlayOneShot("se_cursor");
        }

        if ( CollectionType == KyCollectionIndexTable.CollectionType.Kukiyomi )
        {
            // The first and last entries use the fixed texts 21010 and 21016; every other entry
            // derives three text ids from n = data.Index - 1.
            if ( data.Index == 0 )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21010) );
            }
            else
            if ( data.Index == KyCollectionIndexTable.AppellationLength[ (int)CollectionType ] - 1 )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21016) );
            }
            else
            {
                // For data.Index 12, n = 11 gives texts 21011 + 11/10 = 21012, 21020 + 11/5 =
                // 21022 and 21030 + 11 = 21041.
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21011 + (data.Index - 1) / 10) + "\n" + KyText.GetText(21020 + (data.Index - 1) / 5) + KyText.GetText( 21030 + (data.Index - 1) ) );
            }
        }
        else
        if ( CollectionType == KyCollectionIndexTable.CollectionType.Yomanai )
        {
            if ( data.Index == 0 )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21110) );
            }
            else
            if ( data.Index == KyCollectionIndexTable.AppellationLength[ (int)CollectionType ] - 1 )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21116) );
            }
            else
            {
                // Same scheme shifted by 100: data.Index 12 gives 21112, 21122 and 21141.
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21501) + ":\n" + KyText.GetText(21111 + (data.Index - 1) / 10) + "\n" + KyText.GetText(21120 + (data.Index - 1) / 5) + KyText.GetText( 21130 + (data.Index - 1) ) );
            }
        }
        else
        {
            // Starts at the Stopwatch text, so any category not matched below also uses 20054.
            int tid = 20054;
            if ( CollectionType == KyCollectionIndexTable.CollectionType.Stopwatch )
            {
                tid = 20054;
            }
            else
            if ( CollectionType == KyCollectionIndexTable.CollectionType.Wave )
            {
                tid = 20052;
            }
            else
            if ( CollectionType == KyCollectionIndexTable.CollectionType.Hellrhythm )
            {
                tid = 20053;
            }
            
            if ( data.Index == 0 )
            {
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21502) + ":\n" + string.Format( KyText.GetText(21504), KyText.GetText(tid), "   100" ) );
            }
            else
            {
                // Entry 0 shows 100 and every other entry shows data.Index * 500; entry 3 gives "
                // 1500", passed as the second argument of format text 21504.
                KyUtil.SetText( gameObject, "comment/name", KyText.GetText(21502) + ":\n" + string.Format( KyText.GetText(21504), KyText.GetText(tid), "   " + data.Index * 500 ) );
            }
        }
        
        return 0;
    }
}

//==============================================================
