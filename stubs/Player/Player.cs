// Stand-in for the Unity player (not Unity's code): makes the application objects, opens a prefab from the
// resources folder (a scene through KyScene, anything else by instantiating it), runs it at 60 frames a second
// with the input of a file, and prints the engine's log and the object tree at the end. On request it also does
// the part of the screens that the sources lack (the main menu, the results screen, the application): it starts
// the activation, the share, a stage download or a usage report, and prints what comes back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Player
{
	const string Usage = "usage: Player --resources DIR [--input FILE] [--frames N] [--activation] [--share MODE TYPE S1,S2,S3,S4,S5] [--download NAME] [--report TYPE] NAME";

	/// <summary>The application objects every scene reaches through their Instance.</summary>
	static readonly Type[] ApplicationObjects = { typeof(KyApplication), typeof(KyAudioManager), typeof(ScreenFader), typeof(KySoftKeys), typeof(IAPManager), typeof(StageDownloadManager) };

	public static int Main(string[] args)
	{
		return Run(args, Console.Out);
	}

	/// <summary>Runs the player with the command line's arguments, writing to output; the exit status.</summary>
	public static int Run(string[] args, TextWriter output)
	{
		string folder = null, inputFile = null, name = null, download = null;
		string[] share = null;
		bool activation = false;
		int frames = 60, report = Reporter.NONE_REQUEST;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--resources" && i + 1 < args.Length) folder = args[++i];
			else if (args[i] == "--input" && i + 1 < args.Length) inputFile = args[++i];
			else if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
			else if (args[i] == "--activation") activation = true;
			else if (args[i] == "--share" && i + 3 < args.Length) share = new[] { args[++i], args[++i], args[++i] };
			else if (args[i] == "--download" && i + 1 < args.Length) download = args[++i];
			else if (args[i] == "--report" && i + 1 < args.Length) report = int.Parse(args[++i]);
			else name = args[i];
		}
		if (folder == null || name == null)
		{
			output.WriteLine(Usage);
			return 2;
		}

		Engine.Reset();
		ResCache.ClearCache();
		Resources.Clear();
		Resources.Folder = folder;
		Engine.LogWriter = output;
		IapEventHandlers activated = result => output.WriteLine("activation: " + result);
		StageDownloadManager downloader = null;
		downloadEventHandlers downloaded = stage =>
		{
			AssetBundle bundle = downloader.getOtaStageAssetBundle(stage);
			output.WriteLine("downloaded " + stage + ": " + (bundle == null ? "none" : bundle.bytes.Length.ToString()));
		};
		try
		{
			GameObject prefab = ResCache.GetResource(name) as GameObject;
			if (prefab == null)
			{
				output.WriteLine("no prefab " + name + " in " + folder);
				return 1;
			}
			Dictionary<int, List<string>> input = inputFile == null ? new Dictionary<int, List<string>>() : ReadInput(inputFile);
			foreach (Type type in ApplicationObjects)
			{
				MakeApplicationObject(type);
			}
			KyScene scene = null;
			if (prefab.GetComponent<KyScene>() != null)
			{
				scene = KyScene.Open(name);
			}
			else
			{
				Object.Instantiate(prefab);
			}
			IAPManager iap = (IAPManager)Object.FindObjectOfType(typeof(IAPManager));
			downloader = (StageDownloadManager)Object.FindObjectOfType(typeof(StageDownloadManager));
			KySceneShareDialog shareDialog = null;
			Reporter reporter = null;
			Stopwatch clock = Stopwatch.StartNew();
			for (int frame = 1; frame <= frames; frame++)
			{
				List<string> events;
				if (input.TryGetValue(frame, out events))
				{
					foreach (string e in events)
					{
						Feed(e);
					}
				}
				Engine.Step(1f / 60f);
				if (frame == 1)
				{
					// the scene is open and the application objects have started: the missing screens' calls
					if (activation)
					{
						IAPManager.handler += activated;
						iap.launchPromotionCodeDialog(scene);
					}
					if (share != null)
					{
						shareDialog = (KySceneShareDialog)scene.PushScene("KySceneShareDialog");
					}
					if (download != null)
					{
						StageDownloadManager.handler += downloaded;
						downloader.download(download);
					}
					if (report != Reporter.NONE_REQUEST)
					{
						reporter = new Reporter();
						reporter.addEvent(report, false);
					}
				}
				if (reporter != null)
				{
					reporter.updateCheck();
				}
				if (!ReferenceEquals(shareDialog, null) && shareDialog == null)
				{
					Share(scene, shareDialog.DialogResult, share, output);
					shareDialog = null;
				}
				// frames at 60 a second of real time, so that replies over the network come when they would
				int ahead = (int)(frame * 1000L / 60 - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
			output.WriteLine("--- after " + frames + " frames ---");
			foreach (GameObject root in Engine.Roots())
			{
				PrintTree(root.transform, "", output);
			}
			if (activation)
			{
				output.WriteLine("purchased: " + iap.hasPurchased());
			}
			return 0;
		}
		finally
		{
			Engine.LogWriter = null;
			IAPManager.handler -= activated;
			StageDownloadManager.handler -= downloaded;
		}
	}

	/// <summary>
	/// The results screen's part once the share dialog has closed: with Facebook or Weibo, fetches the share id and
	/// prints it (none when it failed) and the score code; with Cancel, says so. share holds MODE, TYPE and the scores.
	/// </summary>
	static void Share(KyScene scene, KySceneShareDialog.Result choice, string[] share, TextWriter output)
	{
		if (choice == KySceneShareDialog.Result.None)
		{
			output.WriteLine("share: cancelled");
			return;
		}
		int[] scores = Array.ConvertAll(share[2].Split(','), int.Parse);
		string sns = choice == KySceneShareDialog.Result.Facebook ? "facebook" : "weibo";
		scene.StartCoroutine(FbWeibo.GetID(int.Parse(share[0]), scores, int.Parse(share[1]), sns, (success, id) =>
		{
			output.WriteLine("share id: " + (success ? id : "none"));
			if (success)
			{
				output.WriteLine("score code: " + FbWeibo.ScoreEncode());
			}
		}));
	}

	/// <summary>Makes an application object from its prefab in the folder, else a bare object with the component.</summary>
	static void MakeApplicationObject(Type type)
	{
		GameObject prefab = ResCache.GetResource(type.Name) as GameObject;
		GameObject obj = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(type.Name);
		obj.name = type.Name;
		if (prefab == null)
		{
			obj.AddComponent(type);
		}
	}

	/// <summary>
	/// Reads the input file: one event a line, "FRAME down X Y [FINGER]", "FRAME move X Y [FINGER]", "FRAME up X Y [FINGER]"
	/// (a finger, 0 when left out, at a screen point), "FRAME key KEYCODE" or "FRAME text TEXT", given to frame FRAME
	/// (the first frame is 1).
	/// Blank lines and lines starting with # are skipped.
	/// </summary>
	static Dictionary<int, List<string>> ReadInput(string file)
	{
		Dictionary<int, List<string>> input = new Dictionary<int, List<string>>();
		foreach (string raw in File.ReadAllLines(file))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			string[] parts = line.Split(new char[] { ' ' }, 2);
			int frame = int.Parse(parts[0]);
			if (!input.ContainsKey(frame))
			{
				input[frame] = new List<string>();
			}
			input[frame].Add(parts.Length > 1 ? parts[1] : "");
		}
		return input;
	}

	/// <summary>Hands one input event to the engine for the coming frame.</summary>
	static void Feed(string e)
	{
		string[] parts = e.Split(new char[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1] : "";
		switch (parts[0])
		{
		case "down":
		case "move":
		case "up":
			string[] xy = rest.Split(' ');
			TouchPhase phase = parts[0] == "down" ? TouchPhase.Began : parts[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
			Input.SetTouch(xy.Length > 2 ? int.Parse(xy[2]) : 0, phase, new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
			break;
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			break;
		case "text":
			Input.TypeText(rest);
			break;
		default:
			throw new FormatException("unknown input event: " + e);
		}
	}

	/// <summary>
	/// One line an object: name, active or inactive, visible or hidden (when it has a renderer), local position, text,
	/// and a stage's result and secret.
	/// </summary>
	static void PrintTree(Transform t, string indent, TextWriter output)
	{
		GameObject go = t.gameObject;
		string line = indent + go.name + (go.activeSelf ? " active" : " inactive");
		Renderer renderer = go.renderer;
		if (renderer != null)
		{
			line += renderer.isVisible ? " visible" : " hidden";
		}
		Vector3 p = t.localPosition;
		line += string.Format(CultureInfo.InvariantCulture, " ({0}, {1}, {2})", p.x, p.y, p.z);
		SpriteTextCustom text = go.GetComponent<SpriteTextCustom>();
		if (text != null)
		{
			line += " \"" + text.Text + "\"";
		}
		KyCommandManager manager = go.GetComponent<KyCommandManager>();
		if (manager != null)
		{
			line += string.Format(CultureInfo.InvariantCulture, " result {0} secret {1}", manager.GetVariable("result"), manager.GetVariable("secret"));
		}
		output.WriteLine(line);
		foreach (Transform child in t)
		{
			PrintTree(child, indent + "  ", output);
		}
	}
}
