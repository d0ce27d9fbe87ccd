/*
 * Stages the car and signal objects beside the sibling "omae" by stepping the state manager's
 * Sequence. After 1.3 seconds it creates "car_init"; 0.8 seconds later it replaces that with
 * "car_ready" plus a "light" whose renderer then toggles about once a second. When the omae's
 * local y reaches 40 during sequence 1 or 2, car and light are destroyed and "car_driving" is
 * created. Sequence 3 moves that car right until it passes x 240, then jumps to frame 5700.
 * mElapsedTime is reset at each timed step, so it measures time within the current sequence only.
 */
using UnityEngine;

/// <summary>
/// 2話 信号渡るシーンの自動車
/// </summary>
public class KySignal2Car : KyScriptObject
{
    private GameObject mOmae;
    private GameObject mLight;
    private GameObject mCar;
    private KyStateManager mStateManager = new KyStateManager();

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        mOmae = KyUtil.FindSibling( gameObject, "omae" );
        mStateManager.ChangeState (StateMoving );
    }

    /// <summary>
    /// Updates the core.
    /// </summary>
    protected override void UpdateCore()
    {
        mStateManager.Execute();
    }

    private int StateMoving()
    {
        CarStateCheck();
        return 0;
    }

    /// <summary>
    /// Per-sequence timer, zeroed whenever a timed step advances.
    /// </summary>
    private float mElapsedTime;

    /// <summary>
    /// 自動車カーテン処理(おばの動き見て良い感じに切り替え)
    /// </summary>
    private void CarStateCheck()
    {
        //カーテン掛け始めて即は一回きり
        if (mStateManager.Sequence == 0) {
            mElapsedTime += DeltaTime;
            if (mElapsedTime >= 1.3f) {
                //青信号（信号機）
                mCar = CommandManager.CreateKyObject ("car_init", "signal2/signal2_02_01");
                mCar.transform.localPosition = new Vector3 (-225, -15, 7);
                KyUtil.SetVisibleWithChildren (mCar, true);

                mElapsedTime = 0;
                //次へ
                mStateManager.Sequence += 1;
            }
        } else if (mStateManager.Sequence == 1) {
            mElapsedTime += DeltaTime;

            //おばいる
            if (mOmae != null) {
                //おばが渡り切った際
                if (mOmae.transform.localPosition.y >= 40) {
                    // Relies on KySignal2 snapping the omae's y to 40 when it crosses. This is
                    // tested before the 0.8 second timer, so a crossing wins in the same frame.
                    // Once the sibling is destroyed, Unity's null comparison skips the test and
                    // only the timer runs.
                    Destroy (mCar);
                    Destroy (mLight);

                    //青信号（車）
                    mCar = CommandManager.CreateKyObject ("car_driving", "signal2/signal2_02_04");
                    mCar.transform.localPosition = new Vector3 (-180, 4, 7);
                    KyUtil.SetVisibleWithChildren (mCar, true);

                    // Jumps straight to sequence 3, skipping the blinking phase.
                    mStateManager.Sequence = 3;
                    return;
                }
            }

            // Reached only when no crossing was seen this frame; switches to the red-signal car
            // and adds the light.
            if (mElapsedTime >= 0.8f) {
                Destroy (mCar);

                //赤信号（信号機）
                mCar = CommandManager.CreateKyObject ("car_ready", "signal2/signal2_02_03");
                mCar.transform.localPosition = new Vector3 (-180, 4, 7);
                KyUtil.SetVisibleWithChildren (mCar, true);

                mLight = CommandManager.CreateKyObject ("light", "signal2/signal2_02_02");
                mLight.transform.localPosition = new Vector3 (-72, 12, 6);
                KyUtil.SetVisibleWithChildren (mLight, true);

                mElapsedTime = 0;
                mStateManager.Sequence += 1;
            }
        } else if (mStateManager.Sequence == 2) {
            mElapsedTime += DeltaTime;
            // 点滅処理
            if (mElapsedTime > 1) {
                // The renderer flips whenever more than 1 second has passed since the last flip.
                mLight.renderer.enabled = !mLight.renderer.enabled;
                mElapsedTime = 0;
            }

            //おばいる
            if (mOmae != null) {
                //おばが渡り切った際
                if (mOmae.transform.localPosition.y >= 40) {
                    Destroy (mCar);
                    Destroy (mLight);

                    //青信号（車）
                    mCar = CommandManager.CreateKyObject ("car_driving", "signal2/signal2_02_04");
                    mCar.transform.localPosition = new Vector3 (-180, 4, 7);
                    KyUtil.SetVisibleWithChildren (mCar, true);

                    // From the blinking phase the same crossing advances by one, to sequence 3.
                    mStateManager.Sequence += 1;
                }
            }
        } else if (mStateManager.Sequence == 3) {
            //車を進めてカーテン外から出たら処理抜ける
            mCar.transform.Translate( new Vector3( 200, 0, 0 ) * DeltaTime );
            // At 200 units per second, a car created at x -180 passes 240 after (240 + 180) / 200
            // = 2.1 seconds.
            if ( mCar.transform.localPosition.x > 240 )
            {
                CommandManager.MoveFrame( 5700, 0 );
                // After the frame jump the state is set to null, ending these checks.
                mStateManager.ChangeState(null);
                return;
            }
        }
    }
}
