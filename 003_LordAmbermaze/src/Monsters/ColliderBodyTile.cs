using LordAmbermaze.Core;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// The body cells a monster occupies, as found through IBodyTiles.
    /// </summary>
    public class ColliderBodyTile : ColliderDamageTile, IBodyTiles
    {
    }
}
