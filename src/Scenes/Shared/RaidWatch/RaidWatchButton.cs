/*
 * Wraps the panel's toggle Button. Init replaces any existing click listeners with one that calls
 * the given action, and Enable and Disable set the button's interactable flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared.RaidWatch
{
    public class RaidWatchButton : MonoBehaviour
    {
        public void Init(System.Action onClick)
        {
            var button = GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                onClick();
            });
        }

        public void Enable()
        {
            GetComponent<Button>().interactable = true;
        }

        public void Disable()
        {
            GetComponent<Button>().interactable = false;
        }
    }
}
