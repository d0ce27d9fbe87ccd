using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a stage script: the KyCommand list is executed in order, frame by frame at 60 frames a second.
/// A KyCommandFrame makes the script wait until the frame position reaches its count; MoveFrame jumps to a
/// frame (the highest priority asked in a frame wins); Wait stops the script until the next jump, and
/// HaltCommand ends it and stops the script clock. The script's objects live under RootObject, and its
/// numbers in named variables ("result", "secret", ...).
/// </summary>
public class KyCommandManager : MonoBehaviour
{
	public KyCommand[] Commands = new KyCommand[0];

	/// <summary>
	/// In preview mode the stages skip input and BeginDrag does nothing.
	/// </summary>
	public bool PreviewMode = false;

	private Dictionary<string, float> mVariables = new Dictionary<string, float>();
	private Dictionary<string, GameObject> mObjects = new Dictionary<string, GameObject>();
	private int mCommandIndex = 0;
	private float mTime = 0;
	private int mFramePosition = 0;
	private bool mHalted = false;
	private int mMoveFrame = -1;
	private int mMovePriority = int.MinValue;

	public int FramePosition
	{
		get { return mFramePosition; }
	}

	public int NextFramePosition { get; set; }

	public bool Waiting { get; set; }

	public GameObject RootObject
	{
		get { return gameObject; }
	}

	void Start()
	{
		KyScriptTime.Paused = false;
	}

	void OnDestroy()
	{
		KyScriptTime.Paused = false;
	}

	void Update()
	{
		if (mMoveFrame >= 0)
		{
			JumpTo(mMoveFrame);
			mMoveFrame = -1;
			mMovePriority = int.MinValue;
		}
		if (mHalted || Waiting)
		{
			return;
		}

		while (!mHalted && !Waiting && NextFramePosition <= mFramePosition && mCommandIndex < Commands.Length)
		{
			KyCommand command = Commands[mCommandIndex++];
			KyResult result = command.Execute(this);
			if (result != KyResult.Success)
			{
				Debug.LogWarning(command.GetType().Name + " at frame " + mFramePosition + " : " + result);
			}
		}

		mTime += KyScriptTime.DeltaTime;
		mFramePosition = Mathf.Max(mFramePosition, (int)(mTime * 60.0f + 0.001f));
	}

	/// <summary>
	/// Asks for a jump to frame; it is made at the start of the next frame, and of the jumps asked in one
	/// frame the one with the highest priority wins, and of equal ones the later.
	/// </summary>
	public void MoveFrame(int frame, int priority = 0)
	{
		if (mHalted || priority < mMovePriority)
		{
			return;
		}
		mMoveFrame = frame;
		mMovePriority = priority;
	}

	/// <summary>
	/// Goes on after the KyCommandFrame whose count is frame, or else at the first one beyond it.
	/// </summary>
	private void JumpTo(int frame)
	{
		mCommandIndex = Commands.Length;
		for (int i = 0; i < Commands.Length; i++)
		{
			KyCommandFrame label = Commands[i] as KyCommandFrame;
			if (label != null && label.Count >= frame)
			{
				mCommandIndex = (label.Count == frame) ? i + 1 : i;
				break;
			}
		}
		mFramePosition = frame;
		mTime = frame / 60.0f;
		NextFramePosition = frame;
		Waiting = false;
	}

	/// <summary>
	/// Ends the script: no further command runs, and the script clock stops.
	/// </summary>
	public void HaltCommand()
	{
		mHalted = true;
		KyScriptTime.Paused = true;
	}

	/// <summary>
	/// Creates a script object from the prefab resName, hidden, tagged KyObject and named id, under
	/// RootObject; null when the prefab cannot be loaded.
	/// </summary>
	public GameObject CreateKyObject(string id, string resName)
	{
		GameObject prefab = ResCache.GetResource(resName) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("CreateKyObject : no resource " + resName);
			return null;
		}
		GameObject obj = (GameObject)Instantiate(prefab);
		return AddKyObject(id, obj);
	}

	/// <summary>
	/// Creates an empty script object, tagged KyObject and named id, under RootObject.
	/// </summary>
	public GameObject CreateKyObject(string id)
	{
		return AddKyObject(id, new GameObject(id));
	}

	private GameObject AddKyObject(string id, GameObject obj)
	{
		obj.name = id;
		obj.tag = "KyObject";
		obj.transform.parent = RootObject.transform;
		KyUtil.SetVisibleWithChildren(obj, false);
		mObjects[id] = obj;
		return obj;
	}

	/// <summary>
	/// The script object with this id (one that CreateKyObject made, or one under RootObject); null when unknown.
	/// </summary>
	public GameObject Find(string id)
	{
		GameObject obj;
		if (mObjects.TryGetValue(id, out obj) && obj != null)
		{
			return obj;
		}
		return FindInTree(RootObject.transform, id);
	}

	private static GameObject FindInTree(Transform parent, string id)
	{
		Transform found = parent.Find(id);
		if (found != null)
		{
			return found.gameObject;
		}
		foreach (Transform child in parent)
		{
			GameObject obj = FindInTree(child, id);
			if (obj != null)
			{
				return obj;
			}
		}
		return null;
	}

	public void SetVariable(string name, float value)
	{
		mVariables[name] = value;
	}

	/// <summary>
	/// The variable's value; 0 for a name never set.
	/// </summary>
	public float GetVariable(string name)
	{
		float value;
		return mVariables.TryGetValue(name, out value) ? value : 0;
	}

	public void ClearVariables()
	{
		mVariables.Clear();
	}

	/// <summary>
	/// The immediate value, or the named variable's value.
	/// </summary>
	public float GetEvalValue(KyVariable v)
	{
		if (v == null)
		{
			return 0;
		}
		return v.Type == KyVariable.VarType.Variable ? GetVariable(v.VarName) : v.Value;
	}
}
