namespace LordAmbermaze
{
	/// <summary>
	/// Outcome of one fishing quick-time event.
	/// </summary>
	public enum quickTimeResult
	{
		miss,
		hit,
		critical_miss
	}
}
