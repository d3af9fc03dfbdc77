using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// Cell offsets of one attack shape, facing +x.
    /// </summary>
    public interface IAttackRangeType
    {
        Vector2[] GetAttackArea();
    }
}
