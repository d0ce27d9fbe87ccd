/*
 * Writes the result from a numeric string passed to SetResult and remaps it by game mode; in
 * Yomanai mode Start also sets a default of 2.
 */
using UnityEngine;

/// <summary>
/// ▄▀結婚(ゆるチャペル)[Chapel]
/// 
/// Bet1:引数1で0,引数2で1　なんとなくで終わる
/// Bet2:引数1で1,引数2で0　結果は逆
/// </summary>
public class KyChapel : KyScriptObject
{
	private KyStateManager mStateManager = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 2.0f);
		}
	}
	
	protected override void UpdateCore()
	{
		mStateManager.Execute();
	}
	
	void SetResult(string param)
	{
		// int.Parse throws on text that is not an integer. Yomanai mode mirrors the value, so 0
		// becomes 3 and 1 becomes 2; in Sunao mode 1 becomes 0.
		int param2 = int.Parse(param);
		
		DebugUtil.Log("setresult : " + param2);

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			param2 = 3 - param2;
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Sunao && param2 == 1)
		{
			param2 = 0;
		}
		
		CommandManager.SetVariable("result", param2);
	}
}
