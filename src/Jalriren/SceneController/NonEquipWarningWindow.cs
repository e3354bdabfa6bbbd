/*
 * Warns that some party units have no weapon equipped and lists them by name and job. Initialize
 * fills the list text and resizes the window to fit the number of entries. The window offers three
 * actions: load the equipment shop scene, load the party list scene, or close and run the caller's
 * callback. Each action starts the animated close.
 */
using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Jalriren.SceneController
{
    /// <summary>
    /// 武器未装備警告ウィンドウ
    /// </summary>
    public class NonEquipWarningWindow : WindowBase
    {
        #region Fields and Properties

        /// <summary>
        /// 対象ユニット名テキスト
        /// </summary>
        [SerializeField]
        private Text _targetUnitText;

        /// <summary>
        /// タイトルテキストの RectTransform
        /// </summary>
        [SerializeField]
        private RectTransform _titleTextRT;

        /// <summary>
        /// ボタングループの RectTransform
        /// </summary>
        [SerializeField]
        private RectTransform _buttonGroupRT;

        /// <summary>
        /// 武器未装備ユニットVOリスト
        /// </summary>
        private List<UnitVO> _partyUnitVOs;
        /// <summary>
        /// 閉じるボタン押下時のコールバック
        /// </summary>
        private Action _onClickCloseButton;

        #endregion

        #region Public Methods

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="nonWeaponEquipPartyUnitVOs">武器未装備ユニットVOリスト</param>
        /// <param name="onClickCloseButton">閉じるボタン押下時のコールバック</param>
        public void Initialize(List<UnitVO> nonWeaponEquipPartyUnitVOs, Action onClickCloseButton)
        {
            _onClickCloseButton = onClickCloseButton;

            // 表示するユニット名リストを生成
            var unitToEquipNameList = string.Empty;
            var count = 0;
            // Entries are separated by newlines with no trailing newline. For example, two units
            // give "・name(job)\n・name(job)". An empty list leaves the text empty.
            foreach (var unitVO in nonWeaponEquipPartyUnitVOs)
            {
                if (count != 0)
                {
                    unitToEquipNameList += "\n";
                }
                unitToEquipNameList += "・" + unitVO.name + "(" + unitVO.job_name + ")";
                count++;
            }
            _targetUnitText.text = unitToEquipNameList;

            // Windowの高さを動的に変更
            float titleTextHeight = _titleTextRT.sizeDelta.y;
            // Each listed unit adds a fixed 30 units of height.
            float listTextHeight = nonWeaponEquipPartyUnitVOs.Count * 30f;
            float buttonGroupHeight = _buttonGroupRT.sizeDelta.y;
            // The 170 is a fixed padding added on top of the three measured heights. For example,
            // a title of 60, three units at 90 and buttons of 80 give 60 + 90 + 80 + 170 = 400.
            // The width is kept unchanged.
            float totalHeight =  titleTextHeight + listTextHeight + buttonGroupHeight + 170f; // テキストボックスやボタンに余白初期値を加算
            (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, totalHeight);
        }

        /// <summary>
        /// 「武器を装備する」ボタン押下時のイベント
        /// </summary>
        public void OnClickEquipShopButton()
        {
            // Leaving by the shop or party list buttons does not run the close callback. Only
            // OnClickCloseButton invokes it.
            BuyEquipmentInShopSceneController.Load();
            AnimationClose();
        }

        /// <summary>
        /// 「部隊へ戻る」ボタン押下時のイベント
        /// </summary>
        public void OnClickPartyListButton()
        {
            PartyListSceneController.Load();
            AnimationClose();
        }

        /// <summary>
        /// 「閉じる」ボタン押下時のイベント
        /// </summary>
        public void OnClickCloseButton()
        {
            // The callback may be null if Initialize received null, so it is checked before being
            // invoked.
            if (_onClickCloseButton != null)
            {
                _onClickCloseButton.Invoke();
            }
            AnimationClose();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }

        #endregion
    }
}
