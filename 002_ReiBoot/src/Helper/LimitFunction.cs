namespace ReiBoot.Helper
{
	/// <summary>
	/// Names the functions that a limited mode can restrict; members are only the two shown here.
	/// </summary>
	public enum LimitFunction
	{
		ExitRecovery,
		Reset
	}
}
