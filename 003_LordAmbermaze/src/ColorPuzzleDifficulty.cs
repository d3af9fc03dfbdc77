namespace LordAmbermaze
{
	/// <summary>
	/// Picks the sequence set of a ColorPuzzle; the tutor and test sets have fixed colours.
	/// </summary>
	public enum ColorPuzzleDifficulty
	{
		Easy,
		Medium,
		Hard,
		Tutor,
		Tutor2,
		Test
	}
}
