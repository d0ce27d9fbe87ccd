/*
 * Records whether a promotion code has been accepted, and runs code entry through a state object
 * that Update polls every frame. launchPromotionCodeDialog passes control to the current state.
 * From idle, that state pushes the KySceneIap scene and moves to typing. Typing posts the entered
 * code as JSON through sendPromotionCode and moves to networking. Networking reads the shared WWW
 * field w, stores success in EncryptedPlayerPrefs, raises the static handler event, closes the
 * dialog and returns to idle. Update needs Start to have run first, because state is unset until
 * then.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using JsonFx.Json;
public class IAPManager : MonoBehaviour
{
	public const int LIMITED_STAGE_NUM = 9999;
	/// <summary>
	/// hasPurchased matches the stored value against PURCHASED exactly, so a missing key (read as
	/// UNPURCHASED) or any other stored number counts as not purchased.
	/// </summary>
	public const int PURCHASED = 1089524;
	public const int UNPURCHASED = 9521487;
	
	public const string IAP_KEY = "_IAP_KEY";
	public const string PROD_URL = "https://activation.example/web002/kys/s/api/activity/activate";
	public const string TEST_URL = "https://activation.example/web002/kys/s/api/activity/activate";
	
	public static event IapEventHandlers handler;
	
	public KySceneIap dialog;
	public WWW w = null;
	private IState state;
	
	public GameObject promotionCodeDialogPrefab;

	void Start(){
		setState(StateFactory.getState(StateFactory.STATE_NONE, this));
		
		// Replaces the static key array on EncryptedPlayerPrefs each time a manager starts, before
		// any stored purchase value is read or written here.
		EncryptedPlayerPrefs.keys = new string[5];
		EncryptedPlayerPrefs.keys[0] = "PLACEHOLDER_KEY_0";
		EncryptedPlayerPrefs.keys[1] = "PLACEHOLDER_KEY_1";
		EncryptedPlayerPrefs.keys[2] = "PLACEHOLDER_KEY_2";
		EncryptedPlayerPrefs.keys[3] = "PLACEHOLDER_KEY_3";
		EncryptedPlayerPrefs.keys[4] = "PLACEHOLDER_KEY_4";
	}
	public void setState(IState s){
		Debug.Log ("????????????? set state : " + s);
		state = s;
	}
	// Update is called once per frame
	void Update(){
		state.update();
	}
	public void callback(bool result) {
		handler(result);
	}
	public void saveSuccessRecord(){
		EncryptedPlayerPrefs.SetInt(IAP_KEY, PURCHASED);
	}
	private string getUrl(){
		return PROD_URL;
	}

	public bool hasPurchased(){
		return EncryptedPlayerPrefs.GetInt(IAP_KEY, UNPURCHASED) == PURCHASED;
	}
	public void closeDialog(){
		dialog.PopScene();
		dialog = null;
	}
	public void reset(){
		setState(StateFactory.getState(StateFactory.STATE_NONE, this));
	}
	public void showPromotionCodeDialog(KyScene secene){
		dialog = (KySceneIap)secene.PushScene("KySceneIap");
	}
	public void launchPromotionCodeDialog(KyScene secene){
		state.launchDialog(secene);
	}
	public void sendPromotionCode(string code){

		string headerString = getHeader(code);
		Debug.Log("headerString = " + headerString);
		
		Hashtable headers = new Hashtable();
		headers.Add("Content-Type", "application/json");
		headers.Add("Content-Length", headerString.Length);
		
		Encoding encoder = new UTF8Encoding();
		
		// Passing a body makes WWW send a POST at once, and NetworkingState polls this field until
		// isDone.
		w = new WWW(getUrl(), encoder.GetBytes(headerString), headers);
	}
	
	private static string getHeader(string code){
		
		Header header = new Header();
		Data data = new Data();
		Activity activity = new Activity();
		
		header.protocol = "0.1";
		data.user_identity = "USER_IDENTITY_PLACEHOLDER";
		activity.serial_number = code;
		
		header.data = data;
		data.activity = activity;
		
		// For code ABC this yields an object with protocol "0.1" and data, where data holds
		// user_identity and an activity whose serial_number is ABC.
		return JsonWriter.Serialize(header);
	}
	private class Header{
		public String protocol;
		public Data data;
	}
	private class Data{
		public String user_identity;
		public Activity activity;
	}
	private class Activity{
		public String serial_number;
	}
}
