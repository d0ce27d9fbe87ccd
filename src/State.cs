/*
 * Defines the states IAPManager steps through during code entry, plus StateFactory, which builds
 * each state from a STATE_ constant and binds it to the manager through init. NoneState opens the
 * dialog on launch. TypingState waits for the dialog's pinCodeResult and sends it. NetworkingState
 * polls the manager's shared WWW and goes back to NoneState once a response or error arrives. Each
 * transition creates a new state object, so no state carries data from one step to the next.
 */
using UnityEngine;
public abstract class IState
{
	
	public const int NONE = 0;
	public const int SUCCESS = 1;
	public const int FAIL = 2;
	
	protected IAPManager iapMgr;
	
	public abstract int update();
	public abstract void launchDialog(KyScene secene);
	
	protected IState(){}
	
	public void init(IAPManager mgr){
		iapMgr = mgr;
	}
}

public class NetworkingState : IState
{
	public const string RESPONSE_SUCCESSFUL = "success";
	public const string RESPONSE_FAIL = "fail";
	
	public NetworkingState(){}
	
	public override int update(){
		string result = updateCheck();
		Debug.Log("!!!!!!!!!!!!!! STATE_REQ_CONNECTION result " + result);
		
		// The manager is switched back to NoneState first, so the new state is already in place
		// when the handler and closeDialog run.
		if(result != null){
			iapMgr.setState(StateFactory.getState(StateFactory.STATE_NONE, iapMgr));
			// A network error returns the string "fail", which contains no "success" and so takes
			// the else branch.
			if(result.IndexOf(RESPONSE_SUCCESSFUL) > 0) {
				iapMgr.saveSuccessRecord();
				iapMgr.callback(true);
			} else {
				Debug.LogWarning ("internet fail");
				iapMgr.callback(false);
			}
			iapMgr.closeDialog();
		}
		
		return NONE;
	}
	private bool isFinish(){
		if(iapMgr.w != null){
			return iapMgr.w.isDone;
		}else{
			return false;
		}
	}
	private string updateCheck() {
		bool finish = isFinish ();
		if(finish == true){
			if (iapMgr.w.error != null) {
				Debug.Log("@@@@ network error : " + iapMgr.w.error);
				return RESPONSE_FAIL;
			}
			string text = iapMgr.w.text;
			// Clearing w makes isFinish report false on later frames.
			iapMgr.w = null;
			return text;
		}else{
			return null;
		}
	}

	public override void launchDialog(KyScene secene){}
}

public class NoneState : IState
{
	public NoneState (){}
	
	public override int update(){
		return NONE;
	}
	public override void launchDialog(KyScene scene){
		iapMgr.showPromotionCodeDialog(scene);
		iapMgr.setState(StateFactory.getState(StateFactory.STATE_TYPING_PROMOTION_CODE, iapMgr));
	}
}
public class StateFactory
{
	public const int STATE_NONE = 0;
	public const int STATE_TYPING_PROMOTION_CODE = 1;
	public const int STATE_REQ_CONNECTION = 2;
	public StateFactory (){}

	public static IState getState(int type, IAPManager mgr){
		IState s = null;
		switch (type) {
			case STATE_NONE:
				s = new NoneState();
				break;
			case STATE_TYPING_PROMOTION_CODE:
				s = new TypingState();
				break;
			case STATE_REQ_CONNECTION:
				s = new NetworkingState();
				break;
		}
		// An unknown type gives null, and init is skipped.
		if(s != null){
			s.init(mgr);
		}
		return s;
	}
}
public class TypingState : IState
{
	public TypingState (){}

	public override int update(){
		//ディスパッチする
		Debug.Log (" >>>>>> pin code result " + !(iapMgr.dialog.pinCodeResult == null));
		// A non-empty code is sent only once, because the state changes right after the send.
		if(iapMgr.dialog.pinCodeResult.Length > 0){
			iapMgr.sendPromotionCode(iapMgr.dialog.pinCodeResult);
			iapMgr.setState(StateFactory.getState(StateFactory.STATE_REQ_CONNECTION, iapMgr));
		}
		return NONE;
	}
	
	public override void launchDialog(KyScene secene){}
}
