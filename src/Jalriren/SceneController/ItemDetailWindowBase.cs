/*
 * Base for item detail windows. Awake finds the item info wrapper and the stamp view, and hides
 * the stamp view. SetData passes the ItemVO to ItemInfoGameObject, shows the stamp button with its
 * sprite only for stamp items, and hides the Exp row when there is no experience value. The stamp
 * button and the stamp view act as a toggle pair that show and hide the enlarged stamp. Dispose
 * drops the cached objects and destroys the window.
 */
namespace Jalriren.SceneController
{
    using Jalriren.Battle.UI;
    using Jalriren.Core;
    using Jalriren.UI;
    using Jalriren.VO;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// アイテム詳細基底ウィンドウ
    /// </summary>
    public class ItemDetailWindowBase : WindowBase
    {

        #region Fields and Properties

        /// <summary>
        /// アイテムVO
        /// </summary>
        protected ItemVO _itemVO;

        /// <summary>
        /// アイテム情報オブジェクト
        /// </summary>
        protected GameObject _itemInfoGO;

        /// <summary>
        /// スタンプ表示オブジェクト
        /// </summary>
        protected GameObject _stampViewGO;

        #endregion


        #region Unity Methods

        /// <summary>
        /// Awakeメソッド
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The wrapper may be missing, in which case _itemInfoGO stays null. StampView is
            // optional as well, and its null checks below guard every use.
            _itemInfoGO = transform.FindDeep("ItemInfoWrapper", false);
            _stampViewGO = transform.FindDeep("StampView");
            if (_stampViewGO != null)
            {
                _stampViewGO.SetActive(false);
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// データ設定
        /// </summary>
        /// <param name="itemVO">アイテムVO</param>
        public void SetData(ItemVO itemVO)
        {
            _itemVO = itemVO;
            if (_itemInfoGO != null)
            {
                // Only this call is guarded. The item_type 190 branch and the Exp lookup below
                // dereference _itemInfoGO directly, so those paths require the wrapper to exist.
                _itemInfoGO.GetComponent<ItemInfoGameObject>().SetData(_itemVO);
            }
            if(_itemVO.item_type== 190)
                _itemInfoGO.GetComponent<ItemInfoGameObject>().SetSkillDescription();

            // スタンプ画面ボタンの制御
            var stampButton = transform.FindDeep("StampButton");
            if (stampButton != null && _stampViewGO != null)
            {
                // スタンプの場合のみスタンプボタンを表示
                if (_itemVO.item_type == 600)
                {
                    // First() throws InvalidOperationException when no stamp master has this item
                    // code, so every stamp item needs a matching master entry.
                    var stampMaster = App.core.stampMasters
                    .Where(master => master.item_code == _itemVO.code)
                    .First();

                    stampButton.SetActive(true);
                    // The sprite comes from a RaidStampAsset on this same GameObject, looked up by
                    // the master's index.
                    _stampViewGO.FindDeep("StampImage").GetComponent<Image>().sprite =
                        transform.GetComponent<RaidStampAsset>().GetStampSprite(stampMaster.index);
                }
                else
                {
                    // Non-stamp items hide the button, so a stamp button left visible in the
                    // prefab is turned off here.
                    stampButton.SetActive(false);
                }
            }

            // 経験値が0以下の場合は非表示
            if (_itemVO.exp_value <= 0)
            {
                // The Exp row is hidden for a value of 0 or less. Nothing in this class turns it
                // back on.
                var expGO = _itemInfoGO.FindDeep("Exp");
                if (expGO != null)
                {
                    expGO.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 閉じるボタン押下処理
        /// </summary>
        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// スタンプボタン押下時処理
        /// </summary>
        public void OnClickStampButton()
        {
            if (_stampViewGO != null)
            {
                _stampViewGO.SetActive(true);
            }
        }

        /// <summary>
        /// スタンプ表示押下時処理
        /// </summary>
        public void OnClickStampView()
        {
            if (_stampViewGO != null)
            {
                _stampViewGO.SetActive(false);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        protected override void Dispose()
        {
            // base.Dispose resets the open/close hooks first. The cached references are then
            // cleared and the window is destroyed.
            base.Dispose();
            _itemInfoGO = null;
            _stampViewGO = null;
            Destroy(gameObject);
        }

        #endregion
    }
}
