/*
 * Keeps only one child SpriteChangeTab selected at a time. Awake collects the tabs and subscribes
 * to each one's selection notice with that tab's index. When a tab becomes selected, the group
 * records its index and resets every other tab that is not disabled to enable. The public methods
 * act on a tab by position in the collected array.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.UI {
public class TabGroup : MonoBehaviour {
        private SpriteChangeTab[] _tabs;

        private int _currentSelectedIndex = -1;

        void Awake()
        {
            // Without the include-inactive flag, tabs on inactive children are left out, so
            // indexes count only tabs that are active at Awake.
            _tabs = this.transform.GetComponentsInChildren<SpriteChangeTab>();
            for (int i = 0; i < _tabs.Length; ++i)
            {
                // A per-iteration copy, so each handler keeps its own index rather than sharing
                // the loop variable, which ends at _tabs.Length.
                var tmp_i = i;
                _tabs[i].onUpdateTabGroup += () =>
                {
                    _currentSelectedIndex = tmp_i;
                    UpdateTabsState();
                };
            }
        }

        private void UpdateTabsState()
        {
            for (int i = 0; i < _tabs.Length; ++i)
            {
                if(_tabs[i].currentState == SpriteChangeTab.STATE_DISABLE)
                {
                    continue;
                }
                // The selected tab is skipped, and disabled tabs were skipped above, so neither is
                // reset to enable here.
                if(_currentSelectedIndex != i)
                {
                    _tabs[i].SetEnable();
                }
            }
        }

        public void SetOptionalTabSelected(int index)
        {
            // Only indexes past the end are ignored; the index must also be non-negative.
            if(index > _tabs.Length - 1)
            {
                return;
            }
            _tabs[index].SetSelected();
        }

        public void SetOptionalTabDisabled(int index)
        {
            if(index > _tabs.Length - 1)
            {
                return;
            }
            _tabs[index].SetDisabled();
        }

        public void SetExclamationIcon(int index, bool isActive)
        {
            if(index > _tabs.Length - 1)
            {
                return;
            }
            _tabs[index].SetExclamationIcon(isActive);
        }
    }
}
