/*
 * Declares lock kinds; the only value shown is none.
 */
namespace LordAmbermaze.Level
{
    public enum LockType
    {
        none
    }
}
