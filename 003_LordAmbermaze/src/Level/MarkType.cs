/*
 * Names eleven mark kinds, from Danger to Portal, as enum values.
 */
namespace LordAmbermaze.Level
{
    public enum MarkType
    {
        Danger,
        WallClosed,
        WallOpened,
        Stairs,
        Chest,
        GigaChest,
        Exclamination,
        Blum,
        Varion,
        Question,
        Portal
    }
}
