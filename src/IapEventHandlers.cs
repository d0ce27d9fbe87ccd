/// <summary>
/// Raised by IAPManager with the result of an activation-code check.
/// </summary>
public delegate void IapEventHandlers(bool result);
