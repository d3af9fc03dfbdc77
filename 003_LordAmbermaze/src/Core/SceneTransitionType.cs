namespace LordAmbermaze.Core
{
	/// <summary>
	/// How the hero came into the current room; saved as an int, so Move (0) is the default.
	/// </summary>
	public enum SceneTransitionType
	{
		Move,
		Cave,
		Teleport,
		UndergroundPass,
		InstantTeleport
	}
}
