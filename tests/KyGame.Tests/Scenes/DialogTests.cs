/*
 * Tests for the dialogs pushed over a scene, the activation-code screen and the volume buttons.
 * PushDialog registers a dialog prefab with its buttons laid out 80 apart at y -40 and pushes it
 * over a plain scene. While the dialog is up, the scene below is disabled. A tap on a button pops
 * the dialog and stores its result.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class DialogTests : SceneTest
{
	/// <summary>Registers dialog T (a box with buttons at y -40 and a message, over a dark layer) and pushes it over a plain scene.</summary>
	static T PushDialog<T>(KyScene below, params string[] buttons) where T : KyScene
	{
		GameObject root = ScenePrefab<T>();
		Texts(root, "dialogBox/message");
		Node(root, "dark");
		// Buttons sit at x -80, 0 and 80 in the order given.
		for (int i = 0; i < buttons.Length; i++) Button<GuiButton>(root, "dialogBox/" + buttons[i], 80 * i - 80, -40);
		return (T)below.PushScene(typeof(T).Name);
	}

	static KyScene OpenPlainScene()
	{
		ScenePrefab<KyScene>();
		return KyScene.Open("KyScene");
	}

	[Fact]
	public void ShareDialogReturnsTheChosenNetworkAndPops()
	{
		App();
		KyScene below = OpenPlainScene();
		KySceneShareDialog dialog = PushDialog<KySceneShareDialog>(below, "btnFacebook", "btnWeibo", "btnCancel");
		Seconds(1);
		Assert.False(below.enabled);

		// (0, -40) is the second button, btnWeibo.
		Tap(0, -40);
		Seconds(1);

		// Unity's == reports a destroyed object as null, yet its DialogResult field can still be
		// read afterwards.
		Assert.True(dialog == null);
		Assert.Equal(KySceneShareDialog.Result.Weibo, dialog.DialogResult);
		Assert.True(below.enabled);
	}

	[Fact]
	public void WarningDialogReturnsNoAndPops()
	{
		App();
		KyScene below = OpenPlainScene();
		KySceneWarningDialog dialog = PushDialog<KySceneWarningDialog>(below, "btnNo");
		Seconds(1);
		Assert.Equal("#23043", TextOf(dialog, "dialogBox/message"));

		Tap(-80, -40);
		Seconds(1);

		Assert.True(dialog == null);
		Assert.Equal(KySceneWarningDialog.Result.No, dialog.DialogResult);
		Assert.True(below.enabled);
	}

	[Fact]
	public void ActivationCodeIsShownInTwoRowsAndHandedOnWithYes()
	{
		App();
		IapPrefab();
		KySceneIap scene = (KySceneIap)KyScene.Open("KySceneIap");
		Frames(3);

		// The ten typed digits are split into 8 in pincode and 2 in pincode2. Yes at (-60, -100)
		// then hands on all ten.
		Input.TypeText("1234567890");
		Frames(2);
		Assert.Equal("12345678", TextOf(scene, "SnCodeInput(Clone)/pincode"));
		Assert.Equal("90", TextOf(scene, "SnCodeInput(Clone)/pincode2"));

		Tap(-60, -100);
		Frames(1);

		Assert.Equal("1234567890", scene.pinCodeResult);
		Assert.Equal("#24040", TextOf(scene, "message"));
	}

	[Fact]
	public void VolumeButtonSetsTheMasterVolumeAndLightsTheButtonsBelow()
	{
		App();
		GameObject meter = new GameObject("sound");
		KyButton[] buttons = new KyButton[5];
		for (int i = 0; i < buttons.Length; i++)
		{
			GameObject go = new GameObject("volume" + i);
			go.transform.parent = meter.transform;
			// The buttons sit at x -100, -50, 0, 50 and 100. A tap at 0 hits index 2.
			go.transform.localPosition = new Vector3(50 * i - 100, 0, 0);
			SpriteUtil.SetQuad(go, new Rect(-20, -20, 40, 40), Color.white);
			buttons[i] = go.AddComponent<KyButton>();
			buttons[i].Index = i;
			buttons[i].Selected = i == 4;
		}
		KyOptionSound option = meter.AddComponent<KyOptionSound>();
		Frames(1);

		Tap(0, 0);

		Assert.Equal(KyApplication.Instance.GetVolumeFromIndex(2), KyAudioManager.Instance.MasterVolume);
		// Index 2 maps to the master volume, and indexes 0 to 2 light up while the ones above go
		// dark.
		Assert.Equal(new[] { true, true, false, false, false }, System.Array.ConvertAll(buttons, b => b.Selected));
		Assert.True(option.Selected);
	}
}
