/// <summary>
/// The final results of a play.
/// </summary>
public class KySceneFinalResult : KyScene
{
	public KyConst.GameMode GameMode;
	public bool ComeFromRecordDetail;
}
