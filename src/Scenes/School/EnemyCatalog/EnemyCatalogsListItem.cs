/*
 * One tile of the enemy catalog grid. SetData fills it from a catalog entry and an already loaded
 * small icon, choosing frame, stamp, counters and colours from the entry's flags. A button click
 * reports that entry through onButtonClick, and Dispose detaches the entry and destroys the tile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Scenes.School.EnemyCatalog {
    public class EnemyCatalogsListItem : MonoBehaviour {
	    #region Fields, Properties
	    EnemyCatalogVO _enemyCatalogVO;

        [SerializeField]
        Material _solidColorMaterial;

        [SerializeField]
        private RawImage _iconImage;

        [SerializeField]
        private GameObject _exclamationGO;

        [SerializeField]
        private GameObject _normalFrameGO;
        [SerializeField]
        private GameObject _raidFrameGO;

        [SerializeField]
        private GameObject _completeStampGO;

        [SerializeField]
        private RawImage _smallImage;

        [SerializeField]
        private Text _termText;

        [SerializeField]
        private Text _totalCountText;

        [SerializeField]
        private Text _requireCountText;

        [SerializeField]
        private Button _button;

        public Action<EnemyCatalogVO> onButtonClick;

        #endregion
	
        #region Unity methods

        /// <summary>
        /// The click is ignored until SetData has run, after Dispose, and whenever no handler is
        /// assigned.
        /// </summary>
        void Awake() {
            _button.onClick.AddListener(() => {
                if (_enemyCatalogVO != null && onButtonClick != null) {
                    onButtonClick(_enemyCatalogVO);
                }
            });
        }

        #endregion

        #region Public methods

        public void SetData(EnemyCatalogVO enemyCatalogVO, Texture2D smallTex) {
            _enemyCatalogVO = enemyCatalogVO;
            _smallImage.texture = smallTex;

            // An incomplete entry shows term minus one with its progress, e.g. term 3, total 5 and
            // require_count "8" show 2, 5 and /8; a completed one shows the term itself in yellow
            // with dashes for both counts.
            if(!_enemyCatalogVO.completed) {
                _termText.text = (_enemyCatalogVO.term - 1).ToString();
                _termText.color = Color.white;

                _totalCountText.text = _enemyCatalogVO.total.ToString();

                _requireCountText.text = "/" + _enemyCatalogVO.require_count;
            } else {
                _termText.text = _enemyCatalogVO.term.ToString();
                _termText.color = Color.yellow;

                _totalCountText.text = "--";

                _requireCountText.text = "/--";
            }

            _completeStampGO.SetActive(_enemyCatalogVO.completed);

            _normalFrameGO.SetActive(!enemyCatalogVO.is_raid);
            _raidFrameGO.SetActive(enemyCatalogVO.is_raid);

            // Rewardable entries turn the count yellow, overriding the white that follows for
            // entries without a reward.
            if (_enemyCatalogVO.rewardable) {
                _exclamationGO.SetActive(true);
                _totalCountText.color = Color.yellow;
            } else {
                _exclamationGO.SetActive(false);
                _totalCountText.color = Color.white;
            }

            // 足りないものを伏せ字にする
            if (_enemyCatalogVO.require_count == "?") {
                // A "?" require count swaps in the solid-colour material with a fixed tint;
                // otherwise both are reset to the default material and white.
                _iconImage.material = _solidColorMaterial;
                _iconImage.color = Utils.ConvertHexToColor(0xc0c0c0ff);
            } else {
                _iconImage.material = null;
                _iconImage.color = Color.white;
            }
        }

        public void Dispose() {
            // Clearing the entry first makes the click listener do nothing for any click that
            // lands before the deferred Destroy takes effect.
            _enemyCatalogVO = null;
            Destroy(this.gameObject);
        }
        #endregion
    }
}
