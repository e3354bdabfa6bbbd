namespace Jalriren.LocalDebug
{
    /// <summary>
    /// Development logger. Only declared as the type of an unused field of Utils, so it has no
    /// members.
    /// </summary>
    public class Logger
    {
    }
}
