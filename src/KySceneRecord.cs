/// <summary>
/// The record overview of a mode.
/// </summary>
public class KySceneRecord : KyScene
{
	public KyConst.GameMode GameMode;
	public KyConst.RecordType RecordType;
}
