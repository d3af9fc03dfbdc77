/*
 * Gives access to an ArmorManager through the object that owns it.
 */
namespace LordAmbermaze.Player.Armors
{
    public interface IArmorManagerWrapper
    {
        ArmorManager ArmorManager { get; }
    }
}
