using UnityEngine;

/// <summary>
/// On each unpaused frame, compares Lhs and Rhs, evaluated by CommandManager, through Cond. With no
/// Cond set, it destroys its own game object.
/// </summary>
public class KyTriggerVar : KyTrigger 
{
	public KyCommandManager CommandManager;
	public KyVariable Lhs;
	public KyVariable Rhs;

	public Condition Cond;
	public delegate bool Condition(float lhs, float rhs);

	void Start () 
	{
	}
	void Update () 
	{
		if( KyScriptTime.DeltaTime == 0)
		{
			return;
		}
		
		if(Cond != null)
		{
			// This fires on every frame the condition holds, not only the first.
			if(Cond(CommandManager.GetEvalValue(Lhs), CommandManager.GetEvalValue(Rhs)))
			{
				Matched = true;
				OnTrigger(); 
			}
		}
		else
		{
			Destroy(gameObject);	
		}
	}
}
