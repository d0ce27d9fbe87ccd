/*
 * Sets the master volume from the pressed button and lights the buttons below it, like a level
 * meter.
 */
using UnityEngine;

public class KyOptionSound : KyButtonGroup {
	public void Update () {
		base.Update();
		
		int eventedButtonIndex = -1;
		foreach (KyButton eachButton in mChildButtons){
			KyButton.EventType eventflag = eachButton.EventFlag;
			if ((eventflag & KyButton.EventType.ButtonDown) != 0){
				KyAudioManager.Instance.MasterVolume = KyApplication.Instance.GetVolumeFromIndex(eachButton.Index);
				eventedButtonIndex = eachButton.Index;
				// Only the first button found pressed in the child list counts this frame.
				break;
			}
		}
		if (eventedButtonIndex >= 0){
			foreach (KyButton eachButton in mChildButtons){
				// The pressed button is left as it is, while higher indices go dark and lower ones
				// light, so pressing index 2 lights 0 and 1.
				if (eachButton.Index > eventedButtonIndex){
					eachButton.Selected = false;
				}
				else if (eachButton.Index < eventedButtonIndex){
					eachButton.Selected = true;
				}
			}
			Selected = true;
		}
	}
	
	/// <summary>
	/// On the child button selected.
	/// </summary>
	/// <param name="child">Child.</param>
	public override void OnChildButtonSelected(KyButton child){
		mSelectedButton = child;
	}
}
