using UnityEngine;

/// <summary>
/// The two on-screen soft keys (one a game, reached through Instance): key 0 at the bottom left, key 1 at
/// the bottom right. A key labelled None cannot be pressed. A press is kept in SelectedButtonIndex (-1
/// when there is none) until ResetAllButtons; while the keys are disabled, presses are ignored.
/// </summary>
public class KySoftKeys : MonoBehaviour
{
	public enum Label
	{
		None = 0,
		Return,
	}

	private static KySoftKeys sInstance = null;

	/// <summary>
	/// The keys, left first; made at the bottom corners when none are given.
	/// </summary>
	public GuiButton[] Buttons;

	private Label[] mLabels = { Label.None, Label.None };
	private bool mGuiEnabled = true;
	private int mSelectedButtonIndex = -1;

	public static KySoftKeys Instance
	{
		get { return sInstance; }
	}

	public int SelectedButtonIndex
	{
		get { return mSelectedButtonIndex; }
	}

	void Awake()
	{
		sInstance = this;
		if (Buttons == null || Buttons.Length == 0)
		{
			Buttons = new GuiButton[2];
			for (int i = 0; i < Buttons.Length; i++)
			{
				GameObject key = new GameObject("key" + i);
				key.transform.parent = transform;
				key.transform.localPosition = new Vector3(i == 0 ? -120 : 120, 20 - Camera.main.orthographicSize, 0);
				Buttons[i] = key.AddComponent<GuiButton>();
				Buttons[i].HitRect = new Rect(-40, -20, 80, 40);
			}
		}
		foreach (GuiButton key in Buttons)
		{
			key.ButtonSelected += KeySelected;
		}
		Refresh();
	}

	public void SetLabels(Label label0, Label label1)
	{
		mLabels[0] = label0;
		mLabels[1] = label1;
		Refresh();
	}

	/// <summary>
	/// Turns the keys' input on or off.
	/// </summary>
	public void SetGuiEnabled(bool enable)
	{
		mGuiEnabled = enable;
		Refresh();
	}

	public void EnableSoftKeys(bool enable)
	{
		SetGuiEnabled(enable);
	}

	public void ResetAllButtons()
	{
		mSelectedButtonIndex = -1;
		foreach (GuiButton key in Buttons)
		{
			key.State = GuiButton.ButtonState.Up;
		}
	}

	private void Refresh()
	{
		for (int i = 0; i < Buttons.Length; i++)
		{
			Buttons[i].GuiEnabled = mGuiEnabled && mLabels[i] != Label.None;
		}
	}

	private int KeySelected(object sender)
	{
		mSelectedButtonIndex = System.Array.IndexOf(Buttons, sender);
		return 0;
	}
}
