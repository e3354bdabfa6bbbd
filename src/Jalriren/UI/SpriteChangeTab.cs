/*
 * A clickable tab with three states: enable, selected and disabled. Each state moves the icon and
 * label to fixed heights and swaps the background texture. A click works only in the enable state.
 * It runs onSelectedFunction and then SetSelected, which raises onUpdateTabGroup so an owner such
 * as TabGroup can put the other tabs back to enable. The tab can also show an exclamation marker
 * and a numeric count badge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

namespace Jalriren.UI {
    public class SpriteChangeTab : MonoBehaviour, IPointerClickHandler {
        /// <summary>
        /// Selecting raises the icon from 0 to 11 and the label from -26 to -15, an 11-unit lift
        /// for both.
        /// </summary>
        private const float DEFAULT_ICON_Y = 0f;
        private const float DEFAULT_LABEL_Y = -26f;
        private const float SELECTED_ICON_Y = 11f;
        private const float SELECTED_LABEL_Y = -15f;

        public const int STATE_ENABLE = 0;
        public const int STATE_SELECTED = 1;
        public const int STATE_DISABLE = 2;
        /// <summary>
        /// Starts at STATE_ENABLE, so a tab responds to clicks before any Set method has run.
        /// </summary>
        private int _currentState = 0;
        public int currentState { get { return _currentState; } }

        /// <summary>
        /// Assigned in the editor; a null texture leaves the background as it was when that state
        /// is entered.
        /// </summary>
        public Texture2D _enableTexture;
        public Texture2D _selectedTexture;
        public Texture2D _disableTexture;
        private RawImage _backRawImage;
        private Image _backImage;

        public Action onUpdateTabGroup;
        public Action onSelectedFunction;

        private GameObject _icon = null;
        private GameObject _label = null;
        private GameObject _exclamationIcon = null;
        private GameObject _badge = null;

        void Awake()
        {
            // Both components are read from the same "Back" child. UpdateTexture uses the RawImage
            // when there is one and falls back to the Image.
            _backRawImage = this.transform.FindDeep("Back", false).GetComponent<RawImage>();
            _backImage = this.gameObject.FindDeep("Back", false).GetComponent<Image>();
            _icon = transform.FindDeep("Icon", false);
            _label = transform.FindDeep("Label", false);
            _exclamationIcon = transform.FindDeep("ExclamationIcon", true);
            _badge = transform.FindDeep("Badge", true);
        }

        public void SetEnable()
        {
            _currentState = STATE_ENABLE;
            // Unlike the label, the icon is not null-checked, so the tab needs an "Icon" child.
            _icon.transform.As<RectTransform>().anchoredPosition = new Vector3(0f, DEFAULT_ICON_Y, 0);
            if(_label != null)
            {
                _label.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, DEFAULT_LABEL_Y, 0);
            }
            UpdateTexture(_enableTexture);
        }

        private void UpdateTexture(Texture2D tex)
        {
            if(tex == null)
            {
                return;
            }
            if (_backRawImage != null)
            {
                _backRawImage.texture = tex;
            }
            else if(_backImage != null)
            {
                // A new sprite is built on every call, covering the full texture with its pivot at
                // the bottom-left corner.
                _backImage.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
            }
        }

        public void SetSelected()
        {
            _currentState = STATE_SELECTED;
            _icon.transform.As<RectTransform>().anchoredPosition = new Vector3(0f, SELECTED_ICON_Y, 0);
            if (_label != null)
            {
                _label.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, SELECTED_LABEL_Y, 0);
            }
            UpdateTexture(_selectedTexture);

            // Only selection notifies the group. Enabling or disabling a tab from code does not
            // touch its siblings.
            if(onUpdateTabGroup != null)
            {
                onUpdateTabGroup();
            }
        }

        public void SetDisabled()
        {
            _currentState = STATE_DISABLE;
            _icon.transform.As<RectTransform>().anchoredPosition = new Vector3(0f, DEFAULT_ICON_Y, 0);
            if (_label != null)
            {
                _label.transform.As<RectTransform>().anchoredPosition = new Vector3(0f, DEFAULT_LABEL_Y, 0);
            }
            UpdateTexture(_disableTexture);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks on a selected or disabled tab do nothing. For an enabled tab,
            // onSelectedFunction runs before the state and visuals change.
            if (_currentState == STATE_ENABLE)
            {
                if(onSelectedFunction != null)
                {
                    onSelectedFunction();
                }
                SetSelected();
            }
        }

        public void SetExclamationIcon(bool isActive)
        {
            if (_exclamationIcon != null)
            {
                _exclamationIcon.SetActive(isActive);
            }
        }

        public void SetCountBadge(int num)
        {
            if(_badge != null)
            {
                // A count of 3 shows "3". Zero or a negative count hides the badge.
                if(num > 0)
                {
                    _badge.SetActive(true);

                    _badge.FindDeep("Value", false).GetComponent<Text>().text = num.ToString();
                }
                else
                {
                    _badge.SetActive(false);
                }
            }
        }
    } // SpriteChangeTab
} // UI
