using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Creates temporary cells at an offset from the creator.
    /// </summary>
    public interface ITempCellFactory
    {
        void Init(IBattleManager battleManager, Transform moveTransform);
        GameObject CreateTempCell(Vector2 offset);
    }
}
