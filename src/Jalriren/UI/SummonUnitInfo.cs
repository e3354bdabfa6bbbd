/*
 * Fills a summoned unit's info card: decorated job name, job-kind icon, rarity stars, bonus icon
 * and level text. A cherry marker is shown only for a newly obtained unit. SetData stores the unit
 * and the new-unit flag and pushes the unit into each child widget that was found. While the flag
 * is set, Update spins the cherry image every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


using Jalriren.VO;

namespace Jalriren.UI {
    public class SummonUnitInfo : MonoBehaviour {
        private GameObject _unitPaperGO;         // ペーパー
        private GameObject _cherryGO;            // さくらんぼ
        private GameObject _decoratedJobNameGO;  // ジョブ名
        private GameObject _jobKindIconGO;       // ジョブの種別（前衛／後衛）
        private GameObject _rarityStarsGO;       // 星レアリティ
        private GameObject _cherryImaegGO;       // さくらんぼの絵
        private GameObject _bonusIconGO;         // ボーナスアイコン
        private GameObject _levelValueGO;        // レベル値

        private UnitVO     _unitVO;          // ユニット
        private bool       _isNewUnit;       // 新規獲得ユニットフラグ

        void Awake()
        {
            this._unitPaperGO        = this.transform.FindDeep("UnitPaper", true);
            // The lookups are chained: the job name is searched under UnitPaper, and the job-kind
            // icon under the job name. A missing parent therefore throws here in Awake rather than
            // leaving a null.
            this._decoratedJobNameGO = this._unitPaperGO.transform.FindDeep("DecoratedJobName", true);
            this._jobKindIconGO      = this._decoratedJobNameGO.transform.FindDeep("JobKindIcon", true);
            this._rarityStarsGO      = this.transform.FindDeep("BigRarityStars", true);
            this._cherryGO           = this.transform.FindDeep("Cherry", true);
            this._cherryImaegGO      = this.transform.FindDeep("CherryImage", true);
            this._bonusIconGO        = this.transform.FindDeep("BonusIcon", true);
            this._levelValueGO       = this.transform.FindDeep("LevelValue", true);
        }

        void Update()
        {
            if (this._isNewUnit)
            {
                // -36 degrees per second, scaled by frame time, so the image makes one full turn
                // on the negative z axis every 10 seconds at any frame rate.
                float zRot = (-1f * 360f / 10f) * Time.deltaTime;
                this._cherryImaegGO.transform.Rotate(new Vector3(0f, 0f, zRot));
            }
        }

        // ユニットデータを受け取ってセットする
        public void SetData(UnitVO unitVO, Boolean isNewUnit)
        {
            this._unitVO    = unitVO;
            // Setting this flag also starts or stops the cherry spin in Update from the next frame
            // on.
            this._isNewUnit = isNewUnit;

            if (this._decoratedJobNameGO != null)
            {
                this._decoratedJobNameGO.GetComponent<DecoratedJobNameText>().SetCharNameText(this._unitVO, false);
            }
            if (this._jobKindIconGO != null)
            {
                // ジョブの種別（前衛／後衛）
                this._jobKindIconGO.GetComponent<JobKindIcon>().SetJobKindIcon(this._unitVO);
            }
            if (this._rarityStarsGO != null)
            {
                // 星レアリティ
                this._rarityStarsGO.GetComponent<RarityStars>().InstantiateRarityStars(this._unitVO.rarity);
            }
            if (this._cherryGO != null)
            {
                // 新規ユニットか判定してさくらんぼを表示
                if (this._isNewUnit)
                {
                    this._cherryGO.SetActive(true);
                }
                else
                {
                    this._cherryGO.SetActive(false);
                }
            }
            if (this._bonusIconGO != null)
            {
                // ボーナスアイコン
                this._bonusIconGO.GetComponent<BonusIcon>().SetBonusIcon(this._unitVO);
            }
            if (this._levelValueGO != null)
            {
                // レベル
                this._levelValueGO.GetComponent<Text>().text = "Lv." + this._unitVO.job_level;
            }
        }
    } // SummonUnitInfo
} // UI
