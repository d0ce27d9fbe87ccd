using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button made of the KyButtons among its children: each frame the child that went down becomes the
/// selected one (OnChildButtonSelected).
/// </summary>
public class KyButtonGroup : KyButton
{
	protected KyButton[] mChildButtons = new KyButton[0];
	protected KyButton mSelectedButton;

	void Start()
	{
		List<KyButton> buttons = new List<KyButton>();
		foreach (Transform child in transform)
		{
			KyButton button = child.GetComponent<KyButton>();
			if (button != null)
			{
				buttons.Add(button);
			}
		}
		mChildButtons = buttons.ToArray();
	}

	public void Update()
	{
		foreach (KyButton child in mChildButtons)
		{
			if ((child.EventFlag & EventType.ButtonDown) != 0)
			{
				OnChildButtonSelected(child);
				break;
			}
		}
	}

	public virtual void OnChildButtonSelected(KyButton child)
	{
		mSelectedButton = child;
	}
}
