/*
 * Shows a unit's job icon and name, description, flavour text, rarity stars and an animated
 * character clip. Awake caches the job name text and icon from children of _jobNameGO, so it must
 * run before SetData, which then copies the unit's fields into those views.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.UI {
    public class ShikihimeCatalogUnitDetail : MonoBehaviour {
        // ==================================
        // インスペクターから扱うパラメーター
        // ==================================
        [SerializeField] private GameObject _charChipGO;
        [SerializeField] private GameObject _jobNameGO;
        [SerializeField] private GameObject _rarityStarsGO;
        [SerializeField] private Text _descriptionText;
        [SerializeField] private Text _flavorText;

        // ==================================
        // スクリプトから扱うパラメーター
        // ==================================
        private Text _jobNameText;
        private JobKindIcon _jobKindIcon;

        private ShikihimeCatalogVO _shikihimeCatalogVO;
        private UnitVO _unitVO;

        void Awake() {
            _jobNameText = _jobNameGO.FindDeep("JobNameText", isErrorCheck: true).GetComponent<Text>();
            _jobKindIcon = _jobNameGO.FindDeep("JobKindIcon", isErrorCheck: true).GetComponent<JobKindIcon>();
        }

        public void SetData(UnitVO unitVO, GameObject assetPrefab) {
            // 画像と名前
            _jobKindIcon.SetJobKindIcon(unitVO);
            _jobNameText.text = unitVO.job_name;

            // テキスト
            _descriptionText.text = unitVO.description;
            _flavorText.text = unitVO.flavor_text;

            // レアリティ
            _rarityStarsGO.GetComponent<RarityStars>().InstantiateRarityStars(unitVO.rarity);

            // キャラクター
            var charChip = _charChipGO.AddComponent<Jalriren.SwfMovieClip.ShikihimeMovieClip>();
            charChip.Initialize(assetPrefab.GetComponent<Jalriren.SwfMovieClip.MovieClipAsset>());
            charChip.GotoAndPlay("stay_f");
        }

    }
}
