/// <summary>
/// The event by which Reporter hands a report request (event type and all-clear flag) to itself.
/// </summary>
public delegate void report(int type, bool isAllClear);
