using LordAmbermaze.Battle;

namespace LordAmbermaze.Obstacles
{
    /// <summary>
    /// A still thing of the room that the battle manager sets up; Init returns false when it is
    /// gone for good and must not be registered.
    /// </summary>
    public interface IObstacle
    {
        bool Init(IBattleManager battleManager);
    }
}
