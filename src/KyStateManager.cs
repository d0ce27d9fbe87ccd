/*
 * Holds one state function and a step counter. Execute calls the function when it is set and
 * discards its int. ChangeState swaps the function and resets Sequence to 0, and passing null
 * stops execution.
 */
using System;

public class KyStateManager {
	// State function    
	private Func<int> mState;
	private int       mSequence;
	
	// Constructor
	public KyStateManager() {}
	public KyStateManager(Func<int> initialState) {
		ChangeState(initialState);
	}
	
	// Execution    
	public void Execute() {
		if (mState != null) {
			mState();
		}
	}
	
	// State changing    
	public void ChangeState(Func<int> state) {
		mState = state;
		mSequence = 0;
	}
	
	// Accessor    
	public Func<int> State {
		get { return mState; }
	}
	
	public int Sequence {
		get { return mSequence; }
		set { mSequence = value; }
	}
}
