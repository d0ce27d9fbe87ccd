/// <summary>
/// The game scene, started in a mode.
/// </summary>
public class KySceneGameMain : KyScene
{
	public KyConst.GameMode GameMode;
}
