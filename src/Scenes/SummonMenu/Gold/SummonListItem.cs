/*
 * Fills one row of the summon list from a GachaVO, showing the unit, the new, special and rate-up
 * badges, and the probability. A click reports the unit's job_code to the caller. Dispose removes
 * the click listeners and destroys the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.SceneController;

namespace Scenes.SummonMenu.Gold
{
    public class SummonListItem : MonoBehaviour
    {
        [SerializeField]
        private Jalriren.UI.UnitInfoGameObject _unitInfo;

        [SerializeField]
        private GameObject _newCherryGO;

        [SerializeField]
        private GameObject _specialGO;

        [SerializeField]
        private GameObject _rateUpGO;

        [SerializeField]
        private Text _rateValue;

        [SerializeField]
        private Button _button;
        
        /// <summary>
        /// データの設定
        /// </summary>
        public void SetData(GachaVO gachaVO, Action<int> OnClickCallBack)
        {
            _unitInfo.SetData(gachaVO.unitVO, null);

            _newCherryGO.SetActive(gachaVO.is_new);
            _specialGO.SetActive(gachaVO.is_special);
            _rateUpGO.SetActive(gachaVO.is_rate_up);
            // Always three decimals, so 1.5 shows as "1.500%".
            _rateValue.text = gachaVO.probability.ToString("0.000") + "%";

            // Each SetData call adds one more listener, and only Dispose clears them. The job_code
            // is read when the button is clicked, not when SetData runs.
            _button.onClick.AddListener(() =>
                {
                    OnClickCallBack(gachaVO.unitVO.job_code);
                });
        }

        /// <summary>
        /// インスタンスの破棄
        /// </summary>
        public void Dispose()
        {
            // ボタンのリスナーを解放
            _button.onClick.RemoveAllListeners();

            // GameObjectを破棄
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
}
