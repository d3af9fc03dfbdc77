namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// A reward that spawns or grants its drops when a chest opens or its owner dies.
    /// </summary>
    public interface IDropReward
    {
        void CreateReward();
    }
}
