/*
 * Shows one active ability in a unit's ability list: its name, MP cost, icon, a background
 * material picked by ability type, and overlays for the equipped and unavailable states. The owner
 * calls SetData to fill the row, may later call SetIsSet to toggle the equipped overlay, and hooks
 * onClick to hear taps. Awake wires the button and long-tap handlers, and the two share the
 * _longTapped flag.
 */
using UnityEngine;
using System;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.SceneController;
using UnityEngine.UI;
using Jalriren.UI.ListItem;

namespace Scenes.UnitMenu.ActiveAbilitiesList
{
    public class ActiveAbilitiesListItem : ListItemBase
    {
        [SerializeField] private Material _skillColorMaterial;
        [SerializeField] private Material _magicColorMaterial;
        [SerializeField] private Material _esotericaColorMaterial;
        [SerializeField] private Material _grayScaleMateral;

        [SerializeField] private Image _back;

        [SerializeField] private GameObject _blackFilterGO;

        [SerializeField] private Text _skillNameText;
        [SerializeField] private Text _requireMpValue;
        [SerializeField] private Button _button;

        [SerializeField] private LongTap _longTap;
        [SerializeField] private Image _longTapFrameImage;

        [SerializeField] private Image _equippingIconImage;
        /// <summary>
        /// Kept from SetData so SetIsSet can keep the dark filter on for rows that cannot be
        /// equipped.
        /// </summary>
        private bool _ableToEquip;
        /// <summary>
        /// Set by a long tap so the button click that follows it is swallowed instead of reaching
        /// onClick.
        /// </summary>
        private bool _longTapped = false;

        public System.Action onClick;

        private ActiveAbilityVO _activeAbilityVO;

        public ActiveAbilityVO activeAbilityVO { get { return _activeAbilityVO; } }

        void Awake()
        {
            _button.onClick.AddListener( OnButtonClick );

            // A long tap shows the highlight frame and opens the ability's tooltip; the frame is
            // hidden again when that tooltip closes.
            _longTap.onLongTap += () => 
            {
                _longTapped = true;
                _longTapFrameImage.enabled = true;
                var toolTip = ActiveAbilityToolTip.Build( _activeAbilityVO, true );
                toolTip.onBeforeClose = () => 
                {
                    _longTapFrameImage.enabled = false;
                };
                ToolTipManager.Open( toolTip, true );
            };
        }

        public void SetData( ActiveAbilityVO activeAbilityVO, bool ableToEquip, Texture2D skillIconTexture, SkillIconAsset asset )
        {
            _activeAbilityVO = activeAbilityVO;

            _ableToEquip = ableToEquip;

            // The background material is only replaced for equippable rows with an ability, and
            // magic is checked only for non-esoteric abilities.
            if ( ableToEquip && _activeAbilityVO != null )
            {
                if ( !_activeAbilityVO.esoterica )
                {
                    if ( _activeAbilityVO.magic_flg )
                    {
                        _back.material = _magicColorMaterial;
                    }
                    else
                    {
                        _back.material = _skillColorMaterial;
                    }
                }
                else
                {
                    _back.material = _esotericaColorMaterial;
                }
            }

            var skillIcon = transform.FindDeep( "SkillIcon", true ).GetComponent<SkillIcon>();
            skillIcon.SetData( activeAbilityVO, skillIconTexture, asset );

            // A null ability gives a placeholder name and MP label instead of a null dereference.
            _skillNameText.text = ( _activeAbilityVO == null ) ? "装備していません" : _activeAbilityVO.name;
            _requireMpValue.text = ( _activeAbilityVO == null ) ? "ー" : "消費MP:" + _activeAbilityVO.mp; 

            if ( _activeAbilityVO != null && _activeAbilityVO.is_set )
            {
                _equippingIconImage.enabled = true;
                _blackFilterGO.GetComponent<Image>().enabled = true;
            }
            else
            {
                _equippingIconImage.enabled = false;
                _blackFilterGO.GetComponent<Image>().enabled = false;
            }
            // Runs after the equipped check, so an unequippable row always ends grayscale with the
            // filter on, even if it is not set.
            if ( !ableToEquip )
            {
                skillIcon.SetMaterial( _grayScaleMateral );
                _equippingIconImage.material = _grayScaleMateral;
                _blackFilterGO.GetComponent<Image>().enabled = true;
            }

        }

        public void SetIsSet( bool set)
        {
            _equippingIconImage.enabled = set;
            // For example, SetIsSet(false) on a row that cannot be equipped still leaves the
            // filter on, because true || false is true.
            _blackFilterGO.GetComponent<Image>().enabled = set || !_ableToEquip;
        }

        public void OnButtonClick()
        {
            // A click right after a long tap only clears the flag, so the next ordinary click goes
            // through again.
            if ( onClick != null && !_longTapped )
            {
                onClick();
            }
            else
            {
                if ( _longTapped )
                {
                    _longTapped = false;
                }
            }
        }

        public void DestroyGameObject()
        {
            Destroy( gameObject );
        }
    }

}
