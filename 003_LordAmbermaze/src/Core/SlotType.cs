namespace LordAmbermaze.Core
{
	/// <summary>
	/// What a tile holds; the names are those of Tags. free and empty are other names of Empty.
	/// </summary>
	public enum SlotType
	{
		None,
		Wall,
		Player,
		Half,
		Enemy,
		Lake,
		Pit,
		Lava,
		Obstacle,
		Projectile,
		Entrance,
		Empty,
		DestructibleObject,
		free = Empty,
		empty = Empty
	}
}
