namespace Jalriren.Core
{
    /// <summary>
    /// Application states reported by the server on init.
    /// </summary>
    public class enum_app
    {
        /// <summary>
        /// MAINTENANCE is the same code as the reply head's maintenance status.
        /// </summary>
        public enum enum_app_status
        {
            MAINTENANCE = 102,
        }
    }

    /// <summary>
    /// The modes init puts AppMain in: maintenance stops before any mode, a created player goes to
    /// the main loop, otherwise player creation starts.
    /// </summary>
    public enum enum_main_scene_mode
    {
        MAINTENANCE = AppMain.MODE_NONE,
        PLAY = AppMain.MODE_LOOP,
        IN_AUTH = AppMain.MODE_PLAYER_MAKE_INIT,
    }
}
