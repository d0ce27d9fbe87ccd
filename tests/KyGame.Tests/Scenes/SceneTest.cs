using System;
using UnityEngine;

namespace KyGame.Tests;

/// <summary>
/// Base of the scene tests: the application objects every scene reaches, scene prefabs built in code with only
/// the objects and components the scene looks up (registered under the scene's name), and touches in world units
/// (the soft keys are on screen: key 0, Return, at the bottom left).
/// </summary>
public abstract class SceneTest : StageTest
{
	/// <summary>Makes the application (its Awake loads the saved data), the sound manager, the soft keys and the fader.</summary>
	protected static void App()
	{
		new GameObject("KyApplication").AddComponent<KyApplication>();
		new GameObject("KyAudioManager").AddComponent<KyAudioManager>();
		new GameObject("KySoftKeys").AddComponent<KySoftKeys>();
		new GameObject("ScreenFader").AddComponent<ScreenFader>();
	}

	/// <summary>Quits and launches again: a new engine and application, which reads the saved data back.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		App();
	}

	/// <summary>Registers the prefab of scene T (a root of that name with the scene).</summary>
	protected static GameObject ScenePrefab<T>() where T : KyScene
	{
		GameObject root = Engine.NewPrefab(typeof(T).Name);
		root.AddComponent<T>();
		ResCache.AddResource(typeof(T).Name, root);
		return root;
	}

	/// <summary>Adds the object at path (its missing parents too) under a prefab object, with the components.</summary>
	/// <summary>The activation-code screen's prefab, with its code-input box and Yes (-60, -100), No (60, -100) and the code field (0, 0).</summary>
	protected static void IapPrefab()
	{
		GameObject input = Engine.NewPrefab("SnCodeInput");
		Texts(input, "message", "pincode", "pincode2");
		Button<GuiButton>(input, "btnYes", -60, -100);
		Button<GuiButton>(input, "btnNo", 60, -100);
		Button<GuiButton>(input, "pinwaku", 0, 0);
		GameObject root = ScenePrefab<KySceneIap>();
		Texts(root, "navi/label", "message");
		root.GetComponent<KySceneIap>().SnCodeInputPrefab = input;
	}

	protected static GameObject Node(GameObject parent, string path, params Type[] components)
	{
		foreach (string name in path.Split('/'))
		{
			Transform found = parent.transform.Find(name);
			if (found == null)
			{
				GameObject go = new GameObject(name);
				go.transform.parent = parent.transform;
				Engine.MakeAsset(go);
				found = go.transform;
			}
			parent = found.gameObject;
		}
		foreach (Type type in components) parent.AddComponent(type);
		return parent;
	}

	/// <summary>Text objects (SpriteTextCustom) at the paths.</summary>
	protected static void Texts(GameObject parent, params string[] paths)
	{
		foreach (string path in paths) Node(parent, path, typeof(SpriteTextCustom));
	}

	/// <summary>A labelled button of type T at a local position, taking touches 60 x 30 around it.</summary>
	protected static T Button<T>(GameObject parent, string path, float x, float y) where T : GuiButton
	{
		GameObject go = Node(parent, path, typeof(T), typeof(SpriteTextCustom));
		go.transform.localPosition = new Vector3(x, y, 0);
		T button = go.GetComponent<T>();
		button.HitRect = new Rect(-30, -15, 60, 30);
		return button;
	}

	/// <summary>
	/// A scroll list at (x, y) whose buttons (200 x 40, one under the other 48 apart) have a text child "name",
	/// given to field MainList of the scene, with a text NaviSprite when the scene has that field.
	/// </summary>
	protected static void MenuList(GameObject root, float x, float y)
	{
		GameObject template = Engine.NewPrefab("listbutton");
		SpriteUtil.SetQuad(template, new Rect(-100, -20, 200, 40), Color.white);
		template.AddComponent<KyButtonLabeled>();
		Node(template, "name", typeof(SpriteTextCustom));
		GuiScrollList list = Node(root, "list", typeof(GuiScrollList)).GetComponent<GuiScrollList>();
		list.transform.localPosition = new Vector3(x, y, 0);
		list.ButtonPrefab = template;
		list.CellSize = new Vector2(200, 48);
		KyScene scene = root.GetComponent<KyScene>();
		scene.GetType().GetField("MainList").SetValue(scene, list);
		if (scene.GetType().GetField("NaviSprite") != null)
		{
			scene.GetType().GetField("NaviSprite").SetValue(scene, Node(root, "navi", typeof(SpriteTextCustom)).GetComponent<SpriteTextCustom>());
		}
	}

	/// <summary>The first live scene (or other component) of type T.</summary>
	protected static T Current<T>() where T : Component
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	protected static string TextOf(Component scene, string path)
	{
		return KyUtil.GetComponentInChild<SpriteTextCustom>(scene.gameObject, path).Text;
	}

	/// <summary>Taps the Return soft key.</summary>
	protected static void Return()
	{
		Tap(-120, -220);
	}
}
