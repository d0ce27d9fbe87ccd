/*
 * Plays a timed roll call: ten names appear one after another in a call frame, each followed by an
 * answer, and the player's response is scored against the one name that gets no answer. Start
 * looks up the animals' pose objects, the ten name labels, the frame and the two greeting bubbles,
 * hides everything except the idle poses, and hands per-frame control to StateCheckDir.
 * StateCheckDir steps mState.Sequence from 0 to 11 using three shared timers. NextStudent shows
 * each following name and opens the response window at the seventh. OmaeResponse can be called at
 * any time and writes the result variable depending on whether that window is open.
 */
using UnityEngine;

public class KyAnimalClass : KyScriptObject
{
    /// <summary>
    /// Suffixes used to build object names, so index i finds the object named with i + 1, such as
    /// panda1 for index 0.
    /// </summary>
    private string[] number = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
    /// <summary>
    /// Each animal has four poses: indices 0 and 1 are the idle look, and 2 and 3 are shown only
    /// while that animal answers, then destroyed.
    /// </summary>
    private GameObject[] mPanda = new GameObject[4];
    private GameObject[] mElephant = new GameObject[4];
    private GameObject[] mMonkey = new GameObject[4];
    private GameObject[] mKoala = new GameObject[4];
    private GameObject[] mDog = new GameObject[4];
    /// <summary>
    /// Name labels callname1 to callname10, shown one at a time in call order and destroyed after
    /// each answer.
    /// </summary>
    private GameObject[] mCall = new GameObject[10];
    private GameObject[] mHi = new GameObject[2];
    private GameObject mCallBox;
    private KyStateManager mState = new KyStateManager();
    /// <summary>
    /// Stays -1 until OmaeResponse first records a result, then holds the last value it wrote.
    /// </summary>
    private int InternalResult = -1;
    /// <summary>
    /// Shared phase timers, zeroed by Reset: tempCall runs while a name is shown, tempResp while
    /// the answer is shown, and tempDela during the pause before the next name.
    /// </summary>
    private float tempCall = 0f;
    private float tempResp = 0f;
    private float tempDela = 0f;
    /// <summary>
    /// Index into mCall of the name currently on screen; it is increased each time a name is
    /// destroyed.
    /// </summary>
    private int nameSequence = 0;
    private KyAudioElement elem;
    /// <summary>
    /// True only while the seventh name, which gets no answer, is waiting; OmaeResponse scores 3
    /// only while it is set.
    /// </summary>
    private bool IsCorrectTiming = false;

    protected override void Start()
    {
        base.Start();

        // Every se_move2 answer in this class plays on this first audio element, the same one
        // NextStudent stops.
        elem = KyAudioManager.Instance.AudioElements[0];

        for (int i = 0; i < 4; i++)
        {
            mPanda [i] = null;
            mElephant [i] = null;
            mMonkey [i] = null;
            mKoala [i] = null;
            mDog [i] = null;
        }

        for (int i = 0; i < 4; i++)
        {
            mPanda [i] = KyUtil.FindSibling (gameObject, "panda" + number [i]);
            mElephant [i] = KyUtil.FindSibling (gameObject, "elephant" + number [i]);
            mMonkey [i] = KyUtil.FindSibling (gameObject, "monkey" + number [i]);
            mKoala [i] = KyUtil.FindSibling (gameObject, "koala" + number [i]);
            mDog [i] = KyUtil.FindSibling (gameObject, "dog" + number [i]);
        }
            
        DebugUtil.Log("mPanda[0] : " + mPanda[0]);
            
        // Only the answer poses are hidden here; poses 0 and 1 of each animal stay visible from
        // the start.
        for (int i = 2; i < 4; i++) {
            KyUtil.SetVisibleWithChildren(mPanda[i], false);
            KyUtil.SetVisibleWithChildren(mElephant[i], false);
            KyUtil.SetVisibleWithChildren(mMonkey[i], false);
            KyUtil.SetVisibleWithChildren(mKoala[i], false);
            KyUtil.SetVisibleWithChildren(mDog[i], false);
        }

        for (int i = 0; i < 10; i++)
        {
            mCall[i] = KyUtil.FindSibling (gameObject, "callname" + (i+1));
            KyUtil.SetVisibleWithChildren (mCall[i], false);
        }

        mCallBox = KyUtil.FindSibling (gameObject, "callframe");
        mHi[0] = KyUtil.FindSibling (gameObject, "hi1");
        mHi[1] = KyUtil.FindSibling (gameObject, "hi2");

        KyUtil.SetVisibleWithChildren (mCallBox, false);
        KyUtil.SetVisibleWithChildren (mHi[0], false);
        KyUtil.SetVisibleWithChildren (mHi[1], false);

        Reset ();

        mState.ChangeState(StateCheckDir);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// Runs every frame and branches on mState.Sequence. Sequence 0 waits 1.667 s and then shows
    /// the first name. Sequences 1 to 10 each run three phases on the shared timers: 1.667 s with
    /// the name shown, 0.833 s of answer and 0.833 s of pause, so one name takes about 3.33 s. The
    /// tempResp == 0 and tempDela == 0 tests hold only on a phase's first frame, before its timer
    /// grows, so the sound and the show, hide and destroy steps run once per name.
    /// </summary>
    private int StateCheckDir()
    {

        if (mState.Sequence == 0) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                // Sequence 0 has no answer phase, so it only resets the timers and shows mCall[0]
                // for sequence 1.
                Reset ();
                mState.Sequence++;

                KyUtil.SetVisibleWithChildren (mCallBox, true);
                KyUtil.SetVisibleWithChildren (mCall [nameSequence], true);
            }
        } else if (mState.Sequence == 1) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mHi [0], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mHi [0], false);
                        // The post-increment destroys the current name and moves nameSequence to
                        // the next index, which NextStudent then shows.
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 2) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    // The koala answers by swapping idle pose 1 for poses 2 and 3; in the pause
                    // pose 1 returns and the answer poses are destroyed. The panda, dog, monkey
                    // and elephant sequences follow the same pattern.
                    KyUtil.SetVisibleWithChildren (mKoala [1], false);
                    KyUtil.SetVisibleWithChildren (mKoala [2], true);
                    KyUtil.SetVisibleWithChildren (mKoala [3], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mKoala [1], true);
                        Destroy (mKoala [2]);
                        Destroy (mKoala [3]);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 3) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mPanda [1], false);
                    KyUtil.SetVisibleWithChildren (mPanda [2], true);
                    KyUtil.SetVisibleWithChildren (mPanda [3], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mPanda [1], true);
                        Destroy (mPanda [2]);
                        Destroy (mPanda [3]);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 4) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mHi [1], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mHi [1], false);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 5) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mDog [1], false);
                    KyUtil.SetVisibleWithChildren (mDog [2], true);
                    KyUtil.SetVisibleWithChildren (mDog [3], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mDog [1], true);
                        Destroy (mDog [2]);
                        Destroy (mDog [3]);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 6) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mMonkey [1], false);
                    KyUtil.SetVisibleWithChildren (mMonkey [2], true);
                    KyUtil.SetVisibleWithChildren (mMonkey [3], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mMonkey [1], true);
                        Destroy (mMonkey [2]);
                        Destroy (mMonkey [3]);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 7) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                // The seventh name, callname7, gets no sound and no answer. IsCorrectTiming, set
                // by NextStudent when this name appeared, stays true through the 1.667 s call
                // phase and the 0.833 s answer phase, about 2.5 s, and is cleared on the first
                // frame of the pause.
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        IsCorrectTiming = false;
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 8) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mHi [0], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mHi [0], false);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 9) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mHi [1], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mHi [1], false);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        NextStudent ();
                    }
                }
            }
        } else if (mState.Sequence == 10) {
            if (tempCall < 1.667f) {
                tempCall += DeltaTime;
            } else {
                if (tempResp == 0f) {
                    elem.Play ("se_move2", false, 1f, 1f, 1f);
                    KyUtil.SetVisibleWithChildren (mElephant [1], false);
                    KyUtil.SetVisibleWithChildren (mElephant [2], true);
                    KyUtil.SetVisibleWithChildren (mElephant [3], true);
                }
                if (tempResp < 0.833f) {
                    tempResp += DeltaTime;
                } else {
                    if (tempDela == 0f) {
                        KyUtil.SetVisibleWithChildren (mCallBox, false);
                        KyUtil.SetVisibleWithChildren (mElephant [1], true);
                        Destroy (mElephant [2]);
                        Destroy (mElephant [3]);
                        Destroy (mCall [nameSequence++]);
                    }
                    if (tempDela < 0.833f) {
                        tempDela += DeltaTime;
                    } else {
                        // The tenth name ends with Reset instead of NextStudent. nameSequence is
                        // now 10, one past the last mCall index, so there is no next name to show.
                        Reset ();
                        mState.Sequence++;
                    }
                }
            }
        } else if (mState.Sequence == 11) {
            // In the final sequence only tempResp runs up to 0.833 s; nothing on screen changes.
            if (tempResp < 0.833f) {
                tempResp += DeltaTime;
            }

        }

        return 0;

    }

    /// <summary>
    /// Zeroes all three phase timers; every sequence change goes through it so each phase check
    /// starts from 0.
    /// </summary>
    private void Reset()
    {
        tempCall = 0f;
        tempResp = 0f;
        tempDela = 0f;
    }

    /// <summary>
    /// Moves to the next sequence, stops the audio element and shows the next name. Traced: after
    /// sequence 6 destroys mCall[5], nameSequence is 6, so sequence 7 shows callname7 and the
    /// response window opens.
    /// </summary>
    private void NextStudent()
    {
        Reset ();
        mState.Sequence++;
        elem.Stop (0);
        KyUtil.SetVisibleWithChildren (mCallBox, true);
        KyUtil.SetVisibleWithChildren (mCall [nameSequence], true);
        if (nameSequence == 6) {
            IsCorrectTiming = true;
        }
    }


    /// <summary>
    /// Scores a player response. Inside the window, the first response sets result to 3; outside
    /// it, every call sets result to 0. Because InternalResult is checked, a response before the
    /// window blocks a later correct one, while a response after the window overwrites an earlier 3
    /// with 0. If this is never called, it writes no result.
    /// </summary>
    public void OmaeResponse()
    {
        if (IsCorrectTiming == true)
        {
            if (InternalResult == -1)
            {
                CommandManager.SetVariable("result", 3f);
                InternalResult = 3;   
            }

        } else {
            CommandManager.SetVariable("result", 0f);
            InternalResult = 0;
        }
    }
}
