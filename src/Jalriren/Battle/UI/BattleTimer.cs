/*
 * Formats battle times into a label and shows or hides the label. SetTime shows the object with a
 * formatted value or hides it; the static helpers work on seconds to hundredths. The Text child is
 * looked up on first use.
 */
namespace Jalriren.Battle.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleTimer : MonoBehaviour {
        Text _text;
        Text text {
            get {
                if (_text == null) {
                    // Looked up once and cached in _text, so later SetTime calls skip the search.
                    _text = this.FindDeep("Value", true).GetComponent<Text>();
                }
                return _text;
            }
        }

        public void SetTime(double time, bool active = false) {
            if (active) {
                gameObject.SetActive(true);
                text.text = ConvertTime(time);
            } else {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Example: 75.456 gives 1 minute, 15 seconds and 45 hundredths (45.6 truncated), so
        /// "01：15. 45"; any negative time returns the dashed placeholder.
        /// </summary>
        public static string ConvertTime(double time) {
            if (time < 0) {
                return "--：--. --";
            }
            decimal time2 = (decimal)time;
            int minutes = (int) System.Math.Floor(time2) / 60;
            int seconds = (int) System.Math.Floor(time2) % 60;
            int lowerSeconds = (int) ((time2 - System.Math.Floor(time2)) * 100);

            return string.Empty + minutes.ToString("00") + "：" + seconds.ToString("00") + ". " + lowerSeconds.ToString("00");
        }

        public static double TruncationTime(double time) {
            // Cuts to two decimals by flooring: 12.349 becomes floor(1234.9) / 100 = 12.34.
            return System.Math.Floor(time * 100) / 100;
        }
    }
}
