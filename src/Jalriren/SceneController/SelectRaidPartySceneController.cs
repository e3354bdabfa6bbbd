using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using RaidWatchPanel = Scenes.Shared.RaidWatch.RaidWatch;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Picks the party for a raid: one carousel page per party shows its first three units. The
	/// decide button makes the shown party current, then recruits a room for the chosen boss (or,
	/// when asked, joins the given room or a random one) with that party's units.
	/// </summary>
	public class SelectRaidPartySceneController : SceneControllerBase
	{
		[SerializeField] private CarouselRect _partyCarouselRect;
		[SerializeField] private List<Texture2D> _aiTypeTextures;

		private MatchingVO _matchingVO;
		private List<PartyVO> _partyVOs;
		private bool _isJoin;
		private bool _isRandomJoin;
		private string _password;

		public override string sceneName {
			get { return "SelectRaidParty"; }
		}

		protected override void Awake()
		{
			base.Awake();

			onReturnButtonClickDefault = RecruitBossListSceneController.Load;

			onBeforeEnter += () => {
				SetParties();
				_partyCarouselRect.SetForceIndexPosition(RaidWatchPanel.GetPartyIndex(_partyVOs));
			};
		}

		/// <summary>
		/// A null or empty password recruits a room without a lock.
		/// </summary>
		public void Initialize(MatchingVO matchingVO, List<PartyVO> partyVOs, bool isJoin, bool isRandomJoin, string password)
		{
			_matchingVO = matchingVO;
			_partyVOs = partyVOs;
			_isJoin = isJoin;
			_isRandomJoin = isRandomJoin;
			_password = password;
		}

		/// <summary>
		/// The paper images of every unit in a party.
		/// </summary>
		public void BuildLoadAsseBundleNameList()
		{
			foreach (var unitVO in App.core.unitVOs) {
				if (unitVO.in_party) {
					loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
				}
			}
		}

		private void SetParties()
		{
			Transform pages = _partyCarouselRect.content;
			foreach (var partyVO in _partyVOs) {
				if (partyVO.index >= pages.childCount) {
					continue;
				}
				Transform page = pages.GetChild(partyVO.index);
				for (int slot = 0; slot < PartyVO.MAX_RAID_PARTY_MEMBER; slot++) {
					UnitVO unitVO = null;
					var unitInfo = RaidWatchPanel.FindUnitInfo(partyVO.unit_info, slot);
					if (unitInfo != null && unitInfo.ContainsKey("unit_id")) {
						int unitId = unitInfo["unit_id"];
						unitVO = App.core.unitVOs.Find(x => x.id == unitId);
					}
					Texture2D paper = unitVO == null ? null : FindAsset<Texture2D>(unitVO.face_paper_image_path);
					page.FindDeep("Unit" + (slot + 1), true).GetComponent<PartyUnitInfo>().SetData(unitVO, paper, _aiTypeTextures);
				}
			}
		}

		public void OnClickDecideButton()
		{
			App.proxy.unitProxy.UpdateCurrentParty(_partyCarouselRect.currentItemIndex, partyVOs => {
				var unitVOs = RaidWatchPanel.GetPartyUnitVOs(partyVOs);
				if (_isRandomJoin) {
					App.proxy.matchingProxy.join_random(newMatchingVO => EnterJoinRoom(newMatchingVO, unitVOs),
						() => WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "参加可能な部屋がありません。"), true));
				} else if (_isJoin) {
					App.proxy.matchingProxy.join(_matchingVO, newMatchingVO => EnterJoinRoom(newMatchingVO, unitVOs));
				} else {
					App.proxy.matchingProxy.create(_matchingVO.enemyPopVO, _matchingVO.have_require_item_num, _matchingVO.have_require_upper_item_num, _password, newMatchingVO => {
						SceneLoader.Instance.LoadSceneAsync("RecruitRoom", c => {
							(c as RecruitRoomSceneController).BuildLoadAsseBundleNameList(newMatchingVO, unitVOs);
						}, c => {
							(c as RecruitRoomSceneController).Initialize(newMatchingVO, unitVOs);
						}, true);
					});
				}
			});
		}

		private void EnterJoinRoom(MatchingVO matchingVO, List<UnitVO> unitVOs)
		{
			SceneLoader.Instance.LoadSceneAsync("JoinRoom", c => {
				(c as JoinRoomSceneController).BuildLoadAsseBundleNameList(matchingVO);
			}, c => {
				(c as JoinRoomSceneController).Initialize(matchingVO, unitVOs);
			}, true);
		}

		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}
	}
}
