namespace LordAmbermaze.Environment
{
    /// <summary>
    /// Keys of the prefabs PrefabsCreator can place.
    /// </summary>
    public enum PrefabCreatorType
    {
        mucus
    }
}
