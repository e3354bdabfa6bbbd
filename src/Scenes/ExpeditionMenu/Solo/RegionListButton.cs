/*
 * Sets up one entry in the region list. Marks and background come from the region's new or
 * complete state and its event flag, and event regions also show the time remaining. A click
 * stores the region as current and fetches its areas. It then loads the area list scene, first for
 * icon preloading and then for the header and buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.SceneController;

namespace Scenes.ExpeditionMenu.Solo {
	public class RegionListButton : MonoBehaviour {

		[SerializeField]
		private Text regionName;
		[SerializeField]
		private GameObject newMark;
		[SerializeField]
		private GameObject completeMark;
		[SerializeField]
		private Texture2D bg_new;
		[SerializeField]
		private Texture2D bg_complete;
		[SerializeField]
		private Texture2D bg_event;
		[SerializeField]
		private Text endAt;
		[SerializeField]
		private GameObject endAtGO;

		private bool _is_event;

		public void Init(RegionVO vo, bool is_event) {
			regionName.text = vo.name;
			_is_event = is_event;
			if (vo.is_new) {
				newMark.SetActive(true);
				completeMark.SetActive(false);
				// Event regions always use bg_event, whatever their new or complete state.
				GetComponent<RawImage>().texture = _is_event ? bg_event : bg_new;
			} else if (vo.is_complete) {
				newMark.SetActive(false);
				completeMark.SetActive(true);
				GetComponent<RawImage>().texture = _is_event ? bg_event : bg_complete;
			} else {
				newMark.SetActive(false);
				completeMark.SetActive(false);
				// A region that is neither new nor complete gets the same background as a new one.
				GetComponent<RawImage>().texture = _is_event ? bg_event : bg_new;
			}

			if (_is_event) {
				endAtGO.SetActive(true);
				endAt.text = Utils.DiffFutureTime(vo.end_at);
			} else {
				endAtGO.SetActive(false);
			}

			var button = GetComponent<Button>();
			button.onClick.AddListener(() => {
				OnClickButtonCallback(vo);
			});
		}

		private void OnClickButtonCallback(RegionVO vo) {
			// Set before the request because GetRegionsCallback and the area scene's rebuild read
			// the title from currentRegionVO.
			App.core.currentRegionVO = vo;
			App.proxy.fieldProxy.GetRegions(vo.id, _is_event, GetRegionsCallback);
		}

		private void GetRegionsCallback(List<AreaVO> areaVOList) {
			// The first callback queues icon paths on the scene; the second sets the header and
			// builds the buttons from the same area list.
			App.sceneLoader.LoadSceneAsync("SoloBattleAreaList",
				(scene) => {
					var s = (SoloBattleAreaListScene)scene;
					s.BuildLoadAsseBundleNameList(areaVOList);
				},
				(scene) => {
					var s = (SoloBattleAreaListScene)scene;
					s.SetHeaderTitle(App.core.currentRegionVO.name);
					s.CreateAreaButtons(areaVOList, _is_event);
				});
		}
	}
}
