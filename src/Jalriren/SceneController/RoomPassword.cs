/*
 * Shows the room's password and lets the player remove it, after a confirmation and a server call.
 */
using System;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalriren.SceneController
{
    public class RoomPassword : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Text _passwordText;

        public string password
        {
            get
            {
                return _passwordText.text;
            }
            // An empty or null value hides the whole object, so a room without a password shows
            // nothing. The unlock callback clears it this way.
            set
            {
                _passwordText.text = value;
                this.gameObject.SetActive(!String.IsNullOrEmpty(value));
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            WindowManager.OpenWithModal(YesNoWindow.Build("合言葉の解除", "合言葉を解除して誰でも参加できる\n状態にします。\n\n※合言葉の再設定はできません。\n\nよろしいですか？", () =>
            {
                App.proxy.matchingProxy.unlock_password(() =>
                {
                    password = null;
                });
            }), true);
        }

    }
}
