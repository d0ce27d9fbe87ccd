/*
 * Converts a chosen answer into the "result" variable, reversing the order in Yomanai mode.
 */
using UnityEngine;

public class KyQuiz : KyScriptObject
{
    KyStateManager mStateManager = new KyStateManager();

    protected override void Start()
    {
        base.Start();
    }

    protected override void UpdateCore()
    {
        mStateManager.Execute();
    }

    void SetResult(string param)
    {
        int result = int.Parse(param);
        //シイタケ食べない育成モードは選択肢のインデックスがひっくり返るので変換する。
        if (GameEngine.GameMode == KyConst.GameMode.Yomanai && result != 1)
        {
            // Example: 0 becomes 3 and 2 becomes 1, while 1 stays 1.
            result = 3 - result;
        }
        CommandManager.SetVariable("result", result);
    }
}
