/*
 * Shows the top collection menu with three buttons and opens the chosen collection scene. Each
 * button's data index is a Result value, so a selection only stores it in mSceneResult and
 * switches to StateLeave. The return soft key stores Result.Return the same way. StateLeave fades
 * out, then branches on mSceneResult and sets up the list scene right after creating it.
 */
using UnityEngine;
using System.Collections;
using System;

//==============================================================

public class KySceneCollectionMenu : KyScene
{
    /// <summary>
    /// Button data indices are these integer values; None (0) is never given to a button.
    /// </summary>
    public enum Result : int
    {
        None,
        Kukiyomi,
        Yomanai,
        Extra,
        Return,
    }

    public GuiScrollList MainList;
    public SpriteTextCustom NaviSprite;
    
    public KyConst.GameMode GameMode;
    
    private Result mSceneResult;
    private KyStateManager mState = new KyStateManager();

    //--------------

    void Start()
    {
        NaviSprite.Text      = KyText.GetText(20107);
        NaviSprite.UpdateAll();

        ArrayList dataSet = new ArrayList();
        dataSet.Add( new KyButtonLabeled.Data( (int)Result.Kukiyomi, KyText.GetText(20000) ) );
        dataSet.Add( new KyButtonLabeled.Data( (int)Result.Yomanai,  KyText.GetText(20021) ) );
        dataSet.Add( new KyButtonLabeled.Data( (int)Result.Extra,    KyText.GetText(20022) ) );

        MainList.DataSet = dataSet;
        MainList.ButtonSelected += MainMenuButtonSelected;
        MainList.CreateList();
        MainList.SetGuiEnabled(false);

        // Update runs the current state every frame; each state uses Sequence 0 for one-time setup
        // and then polls.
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

    private int StateEnter()
    {
        if ( mState.Sequence == 0 )
        {
            // If the texture is missing, the state returns while still at Sequence 0, so the load
            // is retried every frame and the fade-in never starts.
            Texture tex = (Texture)Resources.Load("GameTextures/menu/menu_slide_06", typeof(Texture));
            if ( tex == null )
            {
                Debug.Log( "Texture GameTextures/menu/menu_slide_00 not found." );
                return 0;
            }
                
            GameObject go = new GameObject( "menuslide" );
            SpriteUtil.CreateSpriteFromTexture( go, tex );     
            go.name = "menuslide";
            go.transform.parent         = transform;            
            go.transform.localPosition = new Vector3( -130.0f, -60.0f, 1.0f );

            KySoftKeys.Instance.SetLabels( KySoftKeys.Label.Return, KySoftKeys.Label.None );
            // Soft keys and the list stay disabled until the fade-in has finished.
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
    
    //--------------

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
            // Index 0 is the Return soft key labelled in StateEnter; it is reset so the press is
            // handled once.
            if ( KySoftKeys.Instance.SelectedButtonIndex == 0 )
            {
                KySoftKeys.Instance.ResetAllButtons();
                mSceneResult = Result.Return;
                mState.ChangeState(StateLeave);
            }
        }

        return 0;
    }

    //--------------
    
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
                switch ( mSceneResult )
                {
                case Result.Kukiyomi:
                    // Both title categories use 6 pages of 9 entries. These are set on the new
                    // scene as soon as ChangeScene returns it, replacing the list scene's defaults
                    // of 9... of 6 and 5.
                    KySceneCollectionList sc = (KySceneCollectionList)ChangeScene("KySceneCollectionList");
                    sc.CollectionType = KyCollectionIndexTable.CollectionType.Kukiyomi;
                    sc.PageMax = 6;
                    sc.ItemCountInPage = 9;
                    break;

                case Result.Yomanai:
                    KySceneCollectionList sc2 = (KySceneCollectionList)ChangeScene("KySceneCollectionList");
                    sc2.CollectionType = KyCollectionIndexTable.CollectionType.Yomanai;
                    sc2.PageMax = 6;
                    sc2.ItemCountInPage = 9;
                    break;

                case Result.Extra:
                    {
                        // The extra menu is opened without any settings.
                        ChangeScene("KySceneCollectionExtraMenu");
                    }
                    break;

                case Result.Return:
                    ChangeScene("KySceneMainMenu");
                    break;
                    
                }
            }
        }

        return 0;
    }

    //-------------
    
    private Int32 MainMenuButtonSelected( System.Object sender )
    {
        KyButtonLabeled.Data data = (KyButtonLabeled.Data)MainList.SelectedButton.UserData;

        // This cast works because Start built the button data indices from Result values;
        // Kukiyomi, Yomanai and Extra map straight to their branches in StateLeave.
        mSceneResult = (Result)data.Index;
        mState.ChangeState( StateLeave );
        
        return 0;
    }
}

//==============================================================
