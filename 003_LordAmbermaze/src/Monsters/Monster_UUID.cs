namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// The saved id of a monster or obstacle: once killed, it stays dead on later visits.
    /// </summary>
    public class Monster_UUID : WELSANIA.Core.UUID.UUID
    {
        public bool WasKilled() => used_id();

        public void SaveKill() => save_id();
    }
}
