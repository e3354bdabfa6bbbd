/*
 * Fills in one stamp entry in the battle log: the stamp sprite and in-battle marker sit under the
 * Ballon child, while the time and sender name are direct children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class LogStamp : MonoBehaviour
    {
        public void Setting(Sprite stamp, string name, string time, bool in_battle)
        {
            GameObject ballon = transform.FindChild("Ballon").gameObject;
            ballon.transform.FindChild("Stamp").GetComponent<Image>().sprite = stamp;
            ballon.transform.FindChild("InBattle").gameObject.SetActive(in_battle);
            transform.FindChild("Time").GetComponent<Text>().text = time;
            transform.FindChild("Name").GetComponent<Text>().text = name;
        }
    }
}
