namespace LordAmbermaze
{
    /// <summary>
    /// The monster a flask shows; its values are chosen in the scene.
    /// </summary>
    public enum ColbaMonsterType
    {
    }
}
