/// <summary>
/// Raised by StageDownloadManager when a stage bundle has been downloaded.
/// </summary>
public delegate void downloadEventHandlers(string stageName);
