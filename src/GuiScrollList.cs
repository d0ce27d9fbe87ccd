using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// List of labeled buttons built from DataSet (KyButtonLabeled.Data items): CreateList makes one button a
/// data item from ButtonPrefab, in a grid of Columns under the list, each holding its Data in UserData and
/// showing its label. A pick makes the button SelectedButton and raises ButtonSelected.
/// </summary>
public class GuiScrollList : MonoBehaviour
{
	/// <summary>
	/// Button made for each data item: a KyButtonLabeled with a text child "name".
	/// </summary>
	public GameObject ButtonPrefab;
	public int Columns = 1;
	public Vector2 CellSize = new Vector2(240, 48);

	public ArrayList DataSet;

	private GuiButton[] mButtons = new GuiButton[0];
	private GuiButton mSelectedButton;
	private bool mGuiEnabled = true;

	public event Func<object, int> ButtonSelected;

	public GuiButton SelectedButton
	{
		get { return mSelectedButton; }
	}

	/// <summary>
	/// Makes the buttons again from DataSet.
	/// </summary>
	public void CreateList()
	{
		foreach (GuiButton button in mButtons)
		{
			button.GuiEnabled = false;
			Destroy(button.gameObject);
		}
		mButtons = new GuiButton[DataSet.Count];
		for (int i = 0; i < mButtons.Length; i++)
		{
			GameObject go = (GameObject)Instantiate(ButtonPrefab);
			go.name = "button" + i;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3((i % Columns) * CellSize.x, -(i / Columns) * CellSize.y, 0);
			mButtons[i] = go.GetComponent<GuiButton>();
			mButtons[i].GuiEnabled = mGuiEnabled;
			mButtons[i].ButtonSelected += ListButtonSelected;
		}
		mSelectedButton = null;
		UpdateList();
	}

	/// <summary>
	/// Gives the buttons the data and labels now in DataSet.
	/// </summary>
	public void UpdateList()
	{
		for (int i = 0; i < mButtons.Length && i < DataSet.Count; i++)
		{
			KyButtonLabeled.Data data = (KyButtonLabeled.Data)DataSet[i];
			mButtons[i].UserData = data;
			KyUtil.SetText(mButtons[i].gameObject, "name", data.Label);
		}
	}

	/// <summary>
	/// Puts the cursor on the button at index; -1 (or any index outside the list) leaves none selected.
	/// </summary>
	public void SetGridPosition(int index)
	{
		mSelectedButton = (0 <= index && index < mButtons.Length) ? mButtons[index] : null;
	}

	public void SetGuiEnabled(bool enabled)
	{
		mGuiEnabled = enabled;
		foreach (GuiButton button in mButtons)
		{
			button.GuiEnabled = enabled;
		}
	}

	private int ListButtonSelected(object sender)
	{
		mSelectedButton = (GuiButton)sender;
		if (ButtonSelected != null)
		{
			ButtonSelected(this);
		}
		return 0;
	}
}
