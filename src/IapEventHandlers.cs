/// <summary>
/// Handler of IAPManager's activation result: true when the code was accepted.
/// </summary>
public delegate void IapEventHandlers(bool result);
