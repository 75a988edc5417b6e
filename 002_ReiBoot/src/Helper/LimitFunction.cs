namespace ReiBoot.Helper
{
	/// <summary>
	/// Names the functions that a limited mode can restrict; each has its own free-try counter.
	/// </summary>
	public enum LimitFunction
	{
		ExitRecovery,
		Reset,
		DownloadFirmware
	}
}
