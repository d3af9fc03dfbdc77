using LordAmbermaze.Battle;

namespace LordAmbermaze.TurnableObjects
{
    /// <summary>
    /// A room object that takes a step of its own in every turn after the monsters.
    /// </summary>
    public interface ITurnableObject
    {
        void Init(IBattleManager battleManager);
        void MakeMove();
        void RefreshMoveSteps();
    }
}
