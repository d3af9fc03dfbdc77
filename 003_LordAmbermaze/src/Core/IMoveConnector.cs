namespace LordAmbermaze.Core
{
	/// <summary>
	/// The moving part of a unit as the tile map sees it; TileData takes its collider from here.
	/// </summary>
	public interface IMoveConnector
	{
		IBattleCollider BattleCollider { get; }
	}
}
