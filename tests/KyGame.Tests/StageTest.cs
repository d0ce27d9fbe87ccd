using System;
using UnityEngine;

namespace KyGame.Tests;

/// <summary>
/// Base of the stage tests: a stage set up as a stage script would have it (an object with KyGameEngine and
/// KyCommandManager, the audio manager, the script object and its siblings), touches given in world units,
/// and a script of frame labels that shows where the stage's MoveFrame took the script.
/// </summary>
public abstract class StageTest : EngineTest
{
	protected GameObject Stage;
	protected KyGameEngine GameEngine;
	protected KyCommandManager Manager;

	/// <summary>
	/// Makes the audio manager and the stage object in the given mode. For each label frame the script holds
	/// "Frame n" then "Var frame = n", so after a jump the variable "frame" tells which label it reached.
	/// </summary>
	protected void NewStage(KyConst.GameMode mode = KyConst.GameMode.KukiYomi, params int[] labels)
	{
		new GameObject("KyAudioManager").AddComponent<KyAudioManager>();
		Stage = new GameObject("stage");
		GameEngine = Stage.AddComponent<KyGameEngine>();
		GameEngine.GameMode = mode;
		Manager = Stage.AddComponent<KyCommandManager>();
		KyCommand[] script = new KyCommand[labels.Length * 2];
		Array.Sort(labels);
		for (int i = 0; i < labels.Length; i++)
		{
			script[2 * i] = new KyCommandFrame { Count = labels[i] };
			script[2 * i + 1] = new KyCommandVar { Name = "frame", Operator = KyCommandVar.OperatorType.Set, Value = labels[i] };
		}
		Manager.Commands = script;
	}

	/// <summary>The frame label the script last reached (0 before any jump).</summary>
	protected float JumpedTo { get { return Manager.GetVariable("frame"); } }

	protected float Var(string name) { return Manager.GetVariable(name); }

	/// <summary>Calls a method of a stage object by name, as the script's KyCommandFunction does.</summary>
	protected void Call(string id, string func, object value = null)
	{
		Assert.Equal(KyResult.Success, new KyCommandFunction { Id = id, FuncName = func, Value = value }.Execute(Manager));
	}

	/// <summary>
	/// Adds a visible object under parent (the stage when null) with a renderer, a KySpriteAnimation and a
	/// SpriteTexAnim of blank animations (enough for any index the stages use), and the given components.
	/// </summary>
	protected GameObject Child(string name, GameObject parent = null, params Type[] components)
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = (parent ?? Stage).transform;
		obj.AddComponent<MeshRenderer>();
		foreach (Type type in components)
		{
			obj.AddComponent(type);
		}
		SpriteTexAnim anim = obj.GetComponent<SpriteTexAnim>();
		if (anim != null)
		{
			anim.Animations = BlankAnimations();
		}
		return obj;
	}

	/// <summary>Adds several objects with a renderer and a KySpriteAnimation, under the stage.</summary>
	protected void Siblings(params string[] names)
	{
		foreach (string name in names)
		{
			Child(name, null, typeof(KySpriteAnimation));
		}
	}

	/// <summary>Adds the script object of type T under the stage (its Start runs with the next frame).</summary>
	protected T Script<T>(string name = "script") where T : KyScriptObject
	{
		return Child(name, null, typeof(T)).GetComponent<T>();
	}

	protected static SpriteTexAnim.Animation[] BlankAnimations()
	{
		SpriteTexAnim.Animation[] anims = new SpriteTexAnim.Animation[40];
		for (int i = 0; i < anims.Length; i++)
		{
			anims[i] = new SpriteTexAnim.Animation();
		}
		return anims;
	}

	/// <summary>
	/// Registers blank prefabs for resource paths that a stage creates objects from: a renderer, a
	/// KySpriteAnimation and a SpriteTexAnim (both with blank animations), and the given components.
	/// </summary>
	protected void Prefabs(string[] paths, params Type[] components)
	{
		foreach (string path in paths)
		{
			GameObject prefab = global::UnityEngine.Engine.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
			prefab.AddComponent<MeshRenderer>();
			prefab.AddComponent<KySpriteAnimation>().Animations = BlankAnimations();
			foreach (Type type in components)
			{
				prefab.AddComponent(type);
			}
			ResCache.AddResource(path, prefab);
		}
	}

	/// <summary>Puts finger 0 down, moves it or lifts it at a world point, for the next frame.</summary>
	protected static void Touch(TouchPhase phase, float x, float y, int finger = 0)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		Input.SetTouch(finger, phase, new Vector2(screen.x, screen.y));
	}

	/// <summary>A tap at a world point: down for one frame, up the next.</summary>
	protected static void Tap(float x, float y)
	{
		Touch(TouchPhase.Began, x, y);
		Frames(1);
		Touch(TouchPhase.Ended, x, y);
		Frames(1);
	}

	/// <summary>A drag between two world points: down, `steps` moves of one frame each, up.</summary>
	protected static void Drag(float x0, float y0, float x1, float y1, int steps = 10)
	{
		Touch(TouchPhase.Began, x0, y0);
		Frames(1);
		for (int i = 1; i <= steps; i++)
		{
			Touch(TouchPhase.Moved, x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
			Frames(1);
		}
		Touch(TouchPhase.Ended, x1, y1);
		Frames(1);
	}

	/// <summary>Runs frames for the given number of seconds at 60 a second.</summary>
	protected static void Seconds(float seconds)
	{
		Frames((int)Math.Ceiling(seconds * 60));
	}
}
