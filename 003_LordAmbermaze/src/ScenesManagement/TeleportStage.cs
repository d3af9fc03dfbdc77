namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// Steps of a cave fall or rise, in order.
    /// </summary>
    public enum TeleportStage
    {
        none,
        wait_teleport_anim,
        wait_screen_hide,
        wait_new_level_loading
    }
}
