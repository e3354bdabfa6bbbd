namespace Jalriren.SceneController
{
    /// <summary>
    /// Text message of a story scene; only the speaker positions are used here.
    /// </summary>
    public class MSG_TextPayload
    {
        /// <summary>
        /// Values of SceneVO.position_type: 1 to 3 are also the indexes of the story player's
        /// Left, Center and Right character slots.
        /// </summary>
        public enum CharacterPosition
        {
            LEFT = 1,
            CENTER = 2,
            RIGHT = 3,
        }
    }
}
