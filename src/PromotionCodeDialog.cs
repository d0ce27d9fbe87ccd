/*
 * Draws an immediate-mode text area and a Submit button, and logs the text on every OnGUI call.
 * GUI.enabled follows the component's enable and disable.
 */
using UnityEngine;
public class PromotionCodeDialog : MonoBehaviour 
{
	Rect btnSubmitRect = new Rect(10, 110, 50, 50);
	Rect textAreaRect = new Rect(10, 10, 200, 100);
	public string stringToEdit = "Hello World\nI've got 2 lines...";
	
	// Use this for initialization
	void Start () {
		GUI.enabled = true;
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnEnable(){
		GUI.enabled = true;
	}
	void OnDisable(){
		GUI.enabled = false;
	}
	void OnGUI() {
		// The returned string has to be stored back, or each edit is lost; the 200 caps its
		// length.
		stringToEdit = GUI.TextArea(textAreaRect, stringToEdit, 200);
		Debug.Log("@@@@ stringToEdit = " + stringToEdit);
	
		if (GUI.Button(btnSubmitRect, "Submit")) {
	        Debug.Log("Clicked the button with an image");
	    }
	}
}
