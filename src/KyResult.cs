/// <summary>
/// Result of a script command (KyCommand.Execute).
/// </summary>
public enum KyResult
{
	Success = 0,
	ObjectNotFoundError,	// Find / CreateKyObject gave nothing
	ArgumentError,			// a frame target before the current position
	GeneralError,
}
