/*
 * Enumeration of temporary cell kinds, declared in the Pools namespace.
 */
namespace LordAmbermaze.Pools
{
    public enum TempCellType
    {
    }
}
