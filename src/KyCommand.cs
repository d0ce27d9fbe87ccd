/*
 * Defines the scene script's commands: each object holds parameters filled in beforehand, and
 * Execute applies them through the KyCommandManager passed in, returning a KyResult. Most commands
 * look up their target GameObject by Id with manager.Find, then add, configure or destroy
 * components on it, or change its visibility or position. Scene-wide commands find every affected
 * object at once through the tags "KyObject" and "KyCondition". Script flow is steered through
 * manager state such as NextFramePosition, Waiting, MoveFrame and HaltCommand. Numbers live in
 * named manager variables, and KyVariable holds either an immediate value or a variable name.
 */
using UnityEngine;

/// <summary>
/// コマンド基底
/// </summary>
public class KyCommand
{
	/// <summary>
	/// The base command does nothing and reports Success, so subclasses override it.
	/// </summary>
	public virtual KyResult Execute(KyCommandManager manager)
	{
		return KyResult.Success;
	}
}

/// <summary>
/// 画像生成コマンド
/// </summary>
public class KyCommandUse : KyCommand
{
	public string Id;
	public string ResName;
	public string Parent;

	public override KyResult Execute(KyCommandManager manager)
	{
		// A failed creation is reported as ObjectNotFoundError; the parent lookup runs only after
		// creation, so a missing parent returns an error with the new object left unparented.
		GameObject obj = manager.CreateKyObject(Id, ResName);
		if (obj == null) return KyResult.ObjectNotFoundError;
		
		// A null or empty Parent leaves the object wherever CreateKyObject placed it.
		if (!string.IsNullOrEmpty(Parent))
		{
			GameObject objParent = manager.Find(Parent);
			if (objParent == null) return KyResult.ObjectNotFoundError;
			obj.transform.parent = objParent.transform;
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// 空画像生成コマンド
/// </summary>
public class KyCommandUseEmpty : KyCommand
{
	public string Id;
	public string Parent;

	public override KyResult Execute(KyCommandManager manager)
	{
		// This works like KyCommandUse, but CreateKyObject is called without a resource name.
		GameObject obj = manager.CreateKyObject(Id);
		if (obj == null) return KyResult.ObjectNotFoundError;
		
		if (!string.IsNullOrEmpty(Parent))
		{
			GameObject objParent = manager.Find(Parent);
			if (objParent == null) return KyResult.ObjectNotFoundError;
			obj.transform.parent = objParent.transform;
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// 画像削除コマンド
/// </summary>
public class KyCommandUnuse : KyCommand
{
	public string Id;

	public override KyResult Execute(KyCommandManager manager)
	{
		// "all" destroys every object tagged KyObject except those whose name starts with an
		// underscore, which lets such objects survive a bulk clear.
		if (Id == "all")
		{
			GameObject[] targetObjs = GameObject.FindGameObjectsWithTag("KyObject");
			foreach (GameObject targetObj in targetObjs)
			{
				if (!targetObj.name.StartsWith("_"))
					GameObject.Destroy(targetObj);
			}
		}
		else
		{
			// Any other Id removes just that object; an unknown Id is ignored and still reports
			// Success.
			GameObject targetObj = manager.Find(Id);
			if (targetObj != null) GameObject.Destroy(targetObj);
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// 画像描画開始コマンド
/// </summary>
public class KyCommandShow : KyCommand
{
	public string Id;
	public bool UsePosition;
	public Vector3 Position;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		// Unlike Hide, an unknown Id here logs a warning and fails.
		if (targetObj == null)
		{
			Debug.LogWarning("show error : there's no such Id");
			return KyResult.ObjectNotFoundError;
		}

		KyUtil.SetVisibleWithChildren(targetObj, true);
		// Visibility is set first; Position is applied as a world position only when UsePosition
		// is true.
		if (UsePosition)
			targetObj.transform.position = Position;

		return KyResult.Success;
	}
}

/// <summary>
/// 画像描画終了コマンド
/// </summary>
public class KyCommandHide : KyCommand
{
	public string Id;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj != null)
			KyUtil.SetVisibleWithChildren(targetObj, false);

		return KyResult.Success;
	}
}

/// <summary>
/// 矩形描画コマンド
/// </summary>
public class KyCommandDrawRect : KyCommand
{
	public string Id;
	public Vector3 Position;
	public Vector2 Size;
	public Color Color;
	public SpriteAnchor AnchorX;
	public SpriteAnchor AnchorY;

	public override KyResult Execute(KyCommandManager manager)
	{
		// An existing object with this Id is reused, so drawing the same Id again updates the
		// rectangle; otherwise a new object gets a SpriteSimple.
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null)
		{
			targetObj = manager.CreateKyObject(Id);
			targetObj.AddComponent<SpriteSimple>();
		}
		SpriteSimple ssimple = targetObj.GetComponent<SpriteSimple>();
		// If a reused object has no SpriteSimple, the size, colour and anchors are skipped, but
		// the position below is still applied.
		if (ssimple != null)
		{
			ssimple.Size = Size;
			ssimple.MainColor = Color;
			ssimple.AnchorX = AnchorX;
			ssimple.AnchorY = AnchorY;
			ssimple.PixelFitting = false;
			ssimple.UpdateAll();
		}
		// This sets localPosition, relative to the parent, while Show and SetPos set world
		// position.
		targetObj.transform.localPosition = Position;
		return KyResult.Success;
	}
}

/// <summary>
/// 表示座標設定コマンド
/// </summary>
public class KyCommandSetPos : KyCommand
{
	public string Id;
	public Vector3 Position;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		// An unknown Id is ignored silently.
		if (targetObj != null)
			targetObj.transform.position = Position;

		return KyResult.Success;
	}
}

/// <summary>
/// 移動開始コマンド
/// </summary>
public class KyCommandBeginMoveTr : KyCommand
{
	public string Id;
	public float StartX;
	public float StartY;
	public float StartZ;
	public float DeltaX;
	public float DeltaY;
	public float DeltaZ;
	public int Duration;
	public bool IgnoreZ;
	public bool UniVelocity;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;

		// Duration is divided by 60, so 90 becomes 1.5; a zero or negative Duration adds nothing
		// and still returns Success.
		if (Duration > 0)
		{
			// A new KyTranslater is added on every call, configured to destroy itself when it
			// finishes and to run on script time.
			KyTranslater tween = targetObj.AddComponent<KyTranslater>();
			tween.IgnoreZ = IgnoreZ;
			tween.AutoDestroy = true;
			tween.UniVelocity = UniVelocity;
			tween.StartX = StartX;
			tween.StartY = StartY;
			tween.StartZ = StartZ;
			tween.DeltaX = DeltaX;
			tween.DeltaY = DeltaY;
			tween.DeltaZ = DeltaZ;
			tween.Duration = (float)Duration / 60.0f;
			tween.UseScriptTime = true;
		}

		return KyResult.Success;
	}
}

/// <summary>
/// 移動開始コマンド
/// </summary>
public class KyCommandBeginMoveTr2 : KyCommand
{
	public string Id;
	public float StartX;
	public float StartY;
	public float StartZ;
	public float EndX;
	public float EndY;
	public float ForceX;
	public float ForceY;
	public bool ConditionX;	// 終了条件 true:X座標 false:Y座標

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;
		
		// Only a nonzero ForceX adds the component, so ForceY alone moves nothing; ConditionX
		// chooses whether X or Y decides the end.
		if (ForceX != 0)
		{
			KyTranslater2 t2 = targetObj.AddComponent<KyTranslater2>();
			t2.StartX = StartX;
			t2.StartY = StartY;
			t2.StartZ = StartZ;
			t2.EndX = EndX;
			t2.EndY = EndY;
			t2.ForceX = ForceX;
			t2.ForceY = ForceY;
			t2.ConditionX = ConditionX;
		}
		return KyResult.Success;
	}
}

/// <summary>
/// 移動終了コマンド
/// </summary>
public class KyCommandEndMove : KyCommand
{
	public string Id;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj != null)
		{
			// GetComponent returns one KyTweener, so each call destroys at most one of them, even
			// when several are attached.
			KyTweener tween = targetObj.GetComponent<KyTweener>();
			if (tween != null)
			{
				GameObject.Destroy(tween);
			}
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// アニメーション更新コマンド
/// </summary>
public class KyCommandBeginAnim : KyCommand
{
	public string Id;
	public KyVariable AnimIndex;
	public KyVariable FrameIndex;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;

		// Both values are evaluated up front and truncated by the cast, so 2.7 becomes 2 and -0.5
		// becomes 0.
		int newIndex = (int)manager.GetEvalValue(AnimIndex);
        int newFrameIndex = (int)manager.GetEvalValue(FrameIndex);

		// A KySpriteAnimation takes priority, and FrameIndex is ignored for it.
		KySpriteAnimation anim = targetObj.GetComponent<KySpriteAnimation>();
		if (anim != null)
		{
			anim.AnimationIndex = newIndex;
			return KyResult.Success;
		}

        Sprite sprite = targetObj.GetComponent<Sprite>();
		if (sprite != null)
		{
            // A non-negative AnimIndex selects an animation; otherwise a non-negative FrameIndex
            // pins one frame and stops playback; if both are negative, nothing changes.
            if (newIndex >= 0)
            {
                sprite.AnimationIndex = newIndex;
                sprite.UpdateAll();
            }
            else if (newFrameIndex >= 0)
            {
                sprite.FrameIndex = newFrameIndex;
                sprite.StopAnimation();
            }
			return KyResult.Success;
		}

		// An object with neither component still reports Success.
		return KyResult.Success;
	}
}

/// <summary>
/// タイマー起動コマンド
/// </summary>
public class KyCommandBeginTimer : KyCommand
{
	public string Id;
	public int Duration;

	public override KyResult Execute(KyCommandManager manager)
	{
		// An existing object is reused; otherwise a bare object tagged KyObject is created, so
		// Unuse "all" will remove it unless its name starts with an underscore.
		GameObject targetObj = manager.Find(Id);
		if (targetObj != null)
		{
		}
		else
		{
			targetObj = new GameObject(Id);
			targetObj.tag = "KyObject";
		}

		// Both the new and the reused object are moved under RootObject.
		targetObj.transform.parent = manager.RootObject.transform;

		// As with moves, Duration 120 becomes 2.0; AutoDestroy removes the timer component when it
		// ends.
		KyTweener timer = targetObj.AddComponent<KyTweener>();
		timer.Duration = (float)Duration / 60.0f;
		timer.AutoDestroy = true;
        timer.UseScriptTime = true;

		return KyResult.Success;
	}
}

/// <summary>
/// 簡易システムコマンド
/// </summary>
public class KyCommandFunction : KyCommand
{
	public string Id;
	public string FuncName;
	public object Value;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;
		
		// Unity's SendMessage calls every method named FuncName on the object's MonoBehaviours
		// with Value; by default it logs an error if none receives it.
		targetObj.SendMessage(FuncName, Value);

		return KyResult.Success;
	}
}

/// <summary>
/// 次のフレーム位置指定コマンド
/// </summary>
public class KyCommandFrame : KyCommand
{
	public int Count;

	public override KyResult Execute(KyCommandManager manager)
	{
		// The target may equal, but not precede, the current position: with FramePosition 30,
		// Count 20 fails and NextFramePosition stays unchanged.
		if (Count < manager.FramePosition) return KyResult.ArgumentError;

		manager.NextFramePosition = Count;

		return KyResult.Success;
	}
}

/// <summary>
/// ドラッグ開始コマンド
/// </summary>
public class KyCommandBeginDrag : KyCommand
{
	public string Id;
	public bool UseRange;
	public Rect Range;
	public bool Rewind;
	public float Factor;
	public bool Grab;
	public Rect GrabRange;
	public bool UseAudioClip;
	public string AudioClipName;

	public override KyResult Execute(KyCommandManager manager)
	{
		// In preview mode, dragging is skipped entirely while still reporting Success.
		if (manager.PreviewMode) return KyResult.Success;

		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;
		
		KyDragControl control = targetObj.AddComponent<KyDragControl>();
		// Factor is stored as ScaleFactor and Grab as OnlyGrab.
		if (control == null) return KyResult.GeneralError;
		control.UseRange = UseRange;
		control.Range = Range;
		control.Rewind = Rewind;
		control.ScaleFactor = Factor;
		control.OnlyGrab = Grab;
		control.GrabRange = GrabRange;
		control.UseAudioClip = UseAudioClip;
		control.AudioClipName = AudioClipName;

		return KyResult.Success;
	}
}

/// <summary>
/// ドラッグ終了コマンド
/// </summary>
public class KyCommandEndDrag : KyCommand
{
	public string Id;

	public override KyResult Execute(KyCommandManager manager)
	{
		GameObject targetObj = manager.Find(Id);
		if (targetObj == null) return KyResult.ObjectNotFoundError;
		
		KyDragControl control = targetObj.GetComponent<KyDragControl>();
		if (control != null)
		{
			GameObject.Destroy(control);
		}

		return KyResult.Success;
	}
}

/// <summary>
/// If終了コマンド
/// </summary>
public class KyCommandEndIf : KyCommand
{
	public string Id;
	public int Priority;

	public override KyResult Execute(KyCommandManager manager)
	{
		// With Priority 0 or more, only KyCondition objects whose KyTrigger has that exact
		// Priority are destroyed, and objects without a KyTrigger survive; a negative Priority
		// destroys them all.
		if (string.IsNullOrEmpty(Id) || Id == "all")
		{
			GameObject[] targetObjs = GameObject.FindGameObjectsWithTag("KyCondition");
			foreach (GameObject targetObj in targetObjs)
			{
				if (Priority >= 0)
				{
					KyTrigger trigger = targetObj.GetComponent<KyTrigger>();
					if (trigger != null && trigger.Priority == Priority)
						GameObject.Destroy(targetObj);
				}
				else
				{
					GameObject.Destroy(targetObj);
				}
			}
		}
		else
		{
			// Removal by name ignores both Priority and tag.
			GameObject targetObj = manager.Find(Id);
			if (targetObj != null) GameObject.Destroy(targetObj);
		}
		return KyResult.Success;
	}
}

/// <summary>
/// フレーム移動コマンド
/// </summary>
public class KyCommandMoveFrame : KyCommand
{
	public int Frame;
	
	public override KyResult Execute(KyCommandManager manager)
	{
		// Unlike KyCommandFrame, no check against FramePosition is made here, and Success is
		// always returned.
		manager.MoveFrame(Frame, 0);
		
		return KyResult.Success;
	}
}

/// <summary>
/// サウンド再生開始コマンド
/// </summary>
public class KyCommandBeginSound : KyCommand
{
	public int Track;
	public string SoundName;
	public bool Looping;
	public float Volume;
	public float Pitch;
	public float FadeTime;
	
	public override KyResult Execute(KyCommandManager manager)
	{
		// Looping sound plays on track 0 or 1 only, and other track numbers do nothing; one-shot
		// sound ignores Track and FadeTime.
		if (Looping)
		{
			if (0 <= Track && Track <= 1)
			{
				KyAudioElement element = KyAudioManager.Instance.AudioElements[Track];
				element.Play(SoundName, true, Volume, Pitch, FadeTime);
			}
		}
		else
		{
			KyAudioManager.Instance.PlayOneShot(SoundName, Volume, Pitch);
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// サウンド再生終了コマンド
/// </summary>
public class KyCommandEndSound : KyCommand
{
	public int Track;
	public float FadeTime;

	public override KyResult Execute(KyCommandManager manager)
	{
		// A negative Track fades out every element, 0 or 1 fades out one, and 2 or more does
		// nothing.
		if (Track < 0)
		{
			foreach (KyAudioElement element in KyAudioManager.Instance.AudioElements)
			{
				element.Stop(FadeTime);
			}
		}
		else if (0 <= Track && Track <= 1)
		{
			KyAudioElement element = KyAudioManager.Instance.AudioElements[Track];
			element.Stop(FadeTime);
		}
		
		return KyResult.Success;
	}
}

/// <summary>
/// 変数command
/// </summary>
public class KyCommandVar : KyCommand
{
	/// <summary>
	/// 種類
	/// </summary>
	public enum OperatorType
	{
		Set = 0,
		Inc,
		Dec
	}

	public string Name;
	public OperatorType Operator;
	public float Value;

	public override KyResult Execute(KyCommandManager manager)
	{
		// Inc and Dec read the current value and write back the result: with 3 stored and Value 2,
		// Inc leaves 5 and Dec leaves 1; the log shows the new value.
		switch (Operator)
		{
		case OperatorType.Set:
			manager.SetVariable(Name, Value);
			DebugUtil.Log("" + Name + "=" + Value);
			break;

		case OperatorType.Inc:
		{
			// The braces give each case its own scope, so both can declare var.
			float var = manager.GetVariable(Name);
            manager.SetVariable(Name, var + Value);
			DebugUtil.Log("" + Name + "=" + (var + Value));
		}
			break;

		case OperatorType.Dec:
		{
			float var = manager.GetVariable(Name);
            manager.SetVariable(Name, var - Value);
			DebugUtil.Log("" + Name + "=" + (var - Value));
		}
			break;
		}

		return KyResult.Success;
	}
}

/// <summary>
/// wait command
/// </summary>
public class KyCommandWait : KyCommand
{
	public int Count;

	public override KyResult Execute(KyCommandManager manager)
	{
		// This only raises the manager's Waiting flag; Count is not passed on.
		manager.Waiting = true;

		return KyResult.Success;
	}
}

/// <summary>
/// halt command
/// </summary>
public class KyCommandHalt : KyCommand
{
	public int Result;
	public bool ContinueSound;

	public override KyResult Execute(KyCommandManager manager)
	{
		// 現在スクリプトに存在するKyタグつきゲームオブジェクトのすべてからKyConditionを削除
		GameObject[] targetObjs = GameObject.FindGameObjectsWithTag("KyCondition");
		foreach (GameObject targetObj in targetObjs)
		{
			GameObject.Destroy(targetObj);
		}
		// Dragコンポーネントを解除
		targetObjs = GameObject.FindGameObjectsWithTag("KyObject");
		foreach (GameObject targetObj in targetObjs)
		{
			KyDragControl control = targetObj.GetComponent<KyDragControl>();
			if (control != null)
			{
				GameObject.Destroy(control);
			}
		}
        // Unless ContinueSound is set, all sound is stopped with a 1.0 fade.
        if (!ContinueSound)
        {
            KyAudioManager.Instance.Stop(1.0f);
        }
		// Conditions and drag controls are removed before the halt; "result" is written
		// afterwards, and only for a non-negative Result, so Result 2 stores 2.0 while -1 keeps
		// the previous value.
		manager.HaltCommand();
		if (Result >= 0)	manager.SetVariable("result", Result);

		return KyResult.Success;
	}
}

/// <summary>
/// 変数
/// </summary>
public class KyVariable
{
	/// <summary>
	/// 種類
	/// </summary>
	public enum VarType
	{
		Immediate = 0,	// 即値
		Variable,		// 変数
	}

    public VarType Type;
    public float Value;
	/// <summary>
	/// The default keeps VarName non-null for immediate values.
	/// </summary>
	public string VarName = string.Empty;

    /// <summary>
    /// An immediate value leaves VarName empty.
    /// </summary>
    public KyVariable(float value)
	{
        Type = VarType.Immediate;
        Value = value;
	}

	/// <summary>
	/// A named variable leaves Value at 0, and the manager resolves it through GetEvalValue.
	/// </summary>
	public KyVariable(string name)
	{
		Type = VarType.Variable;
		VarName = name;
	}
}
