/*
 * Displays one raid participant. Awake caches the three unit icon slots and the name and rank
 * texts. SetData fills them from a unit list and a texture dictionary keyed by face icon path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.VO;
using UniLinq;
using Jalriren.UI;

namespace Scenes.School.Raidmatching
{
	/// <summary>レイド参加者の情報（ユーザ名、ランク、ユニットアイコン）を表示するコンポーネントです。</summary>
	public class RaidPlayerInfo : MonoBehaviour {
		const int UNIT_INFO_GO_NUM = 3;

		GameObject[] _unitInfoGOs;
		Text _playerRankText;
		Text _playerNameText;

		void Awake() {
			GameObject unitList = transform.FindDeep("UnitList");
			_unitInfoGOs = new GameObject[UNIT_INFO_GO_NUM];
			_unitInfoGOs[0] = unitList.FindDeep("UnitFaceIcon1");
			_unitInfoGOs[1] = unitList.FindDeep("UnitFaceIcon2");
			_unitInfoGOs[2] = unitList.FindDeep("UnitFaceIcon3");
			_playerNameText = transform.FindDeep("PlayerNameText").GetComponent<Text>();
			_playerRankText = transform.FindDeep("RankValue").GetComponent<Text>();
		}

		/// <summary>参加者情報を設定をします。</summary>
		public void SetData(List<UnitVO> unitVOs, Dictionary<string, Texture2D> texDic, string playerName, int playerRank) {
			// SetData does nothing if it is called before Awake has cached the slots.
			if (_unitInfoGOs == null) {
				return;
			}

			//ユニット情報を全て非表示にしておく事で、
			//任意のユニットを表示できなくした場合に不備が起こらないように考慮しています。
			_unitInfoGOs.ForEach(go => {
				go.SetActive(false);
			});

			//参加者のユニット情報を表示する。
			for (int i = 0; i < unitVOs.Count && i < UNIT_INFO_GO_NUM; i++) {
				GameObject go = _unitInfoGOs[i];
				go.SetActive(true);

				UnitVO unitVO = unitVOs[i];

				string faceIconName = unitVO.face_icon_image_path;
				// A missing texture key leaves the icon image as it was.
				if (texDic.ContainsKey(faceIconName)) {
					go.FindDeep("IconImage", false).GetComponent<RawImage>().texture = texDic[faceIconName];
				}
				// job_kind is used directly as an index into UIConstValues.COLOR_JOB.
				go.FindDeep("Frame", false).GetComponent<Image>().color = UIConstValues.COLOR_JOB[unitVO.job_kind];
				go.FindDeep("JobKindIcon", false).GetComponent<JobKindIcon>().SetJobKindIcon(unitVO);
				go.FindDeep("LevelValue", false).GetComponent<Text>().text = "Lv." + unitVO.job_level;
				go.FindDeep("BonusIcon", false).GetComponent<BonusIcon>().SetBonusIcon(unitVO);
			}

			//ユーザ名とユーザランクを表示する。
			this._playerNameText.text = playerName;
			// A rank of 12 is shown as ランク 12.
			this._playerRankText.text = "ランク " + playerRank;
		}
	}
}
