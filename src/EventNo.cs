/// <summary>
/// Frame numbers of script events.
/// </summary>
public static class EventNo
{
	public const int _5900_00 = 5900;
	public const int _6000_00 = 6000;
}
