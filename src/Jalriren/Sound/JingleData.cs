/*
 * Jingle data with no settings beyond those of SEData.
 */
namespace Jalriren.Sound {
    public class JingleData : SEData {
    }
}
