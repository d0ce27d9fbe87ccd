/*
 * Walks one passenger off the train once OnStartMove starts its state. It shifts 6 units left with
 * animation 1, then moves down and along z until y reaches 0. Next it switches to animation 2 and
 * walks down-left until y -350, after which it destroys itself.
 */
using UnityEngine;

public class KyLocationInsideMan : KyScriptObject
{
	float mElapsedTime;
	KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start();
		mElapsedTime = 0f;
	}
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	private int StateStartMove()
	{
		mElapsedTime += DeltaTime;
		if (mState.Sequence == 0)
		{
			GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			transform.localPosition -= new Vector3(6f, 0f, 0f);
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			//下に降りる
			if (transform.localPosition.y > 0f)
			{
				transform.Translate(new Vector3(0f, -150f, -150f) * DeltaTime);
			}
			else
			{
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			DebugUtil.Log(" ##### transform.localPosition.z : " + transform.localPosition.y);
			GetComponent<KySpriteAnimation>().AnimationIndex = 2;

			if (transform.localPosition.y > -350f)
			{
				// At 150 per second on each axis, the walk from y 0 to -350 takes about 2.3 s.
				transform.Translate(new Vector3(-150f, -150f, 0f) * DeltaTime);
			}
			else
			{
				mState.Sequence++;
			}

		}
		else if (mState.Sequence == 3)
		{
			Destroy(gameObject);
		}

		return (0);
	}

	public void OnStartMove()
	{
		mState.ChangeState(StateStartMove);
	}
}
