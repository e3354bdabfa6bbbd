/*
 * One selectable row in a strategy list. SetAIType shows the strategy's name texture, picked by
 * id, and its trend text, and wires a long tap to open a tooltip. The selection frame stays
 * visible until that tooltip closes. A long tap sets a flag so that the Button click following it
 * is ignored once instead of invoking onClick.
 */
using System;
using System.Collections.Generic;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.UI.ListItem;
using Scenes.UnitMenu.Ability;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.ActiveAbilitiesList
{
    public class StrategyListItem : ListItemBase
    {
        [SerializeField] RawImage _name = null;
        [SerializeField] Text _trend = null;
        [SerializeField] Image _selectFrame = null;
        [SerializeField] Button _button = null;
        [SerializeField] LongTap _longTap = null;
        bool _longTapped = false;
        public System.Action onClick;

        void Awake()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        public void SetAIType(AIType aiType, List<Texture2D> textures)
        {
            _longTap.onLongTap = () => OnLongTap(aiType);
            // textures must have an entry for every id used; for example, id 5 needs at least six
            // textures.
            _name.texture = textures[aiType.id];
            _trend.text = aiType.trend;
        }

        public void OnButtonClick()
        {
            // Clearing the flag here limits the skip to the single click that follows a long tap.
            if (_longTapped)
            {
                _longTapped = false;
                return;
            }
            if(onClick != null)
            {
                onClick();
            }
        }

        void OnLongTap(AIType aiType)
        {
            _longTapped = true;
            _selectFrame.gameObject.SetActive(true);
            var tooltip = StrategyToolTip.Build(aiType);
            tooltip.onBeforeClose = () => _selectFrame.gameObject.SetActive(false);
            ToolTipManager.Open(tooltip);
        }
    }
}
