using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Battle.Solo;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Solo
{
	/// <summary>
	/// Status panel of the solo field: the faces of the walking party (slots 0 to 4), what the
	/// run has gathered so far, and the menu button that opens the field menu with the surrender
	/// choice.
	/// </summary>
	public class FieldStatus : MonoBehaviour
	{
		[SerializeField]
		private GameObject _menuWindowPrefab;
		[SerializeField]
		private Text _expText;
		[SerializeField]
		private Text _moneyText;
		[SerializeField]
		private Text _itemNumText;

		/// <summary>
		/// Run when the player gives the run up from the field menu.
		/// </summary>
		public Action surrender;

		private SoloBattleField _soloBattleField;
		private Face[] _faces = new Face[0];
		private int _exp;
		private int _money;
		private int _itemNum;
		/// <summary>
		/// Volumes of the field's own sound sources while muted, to give them back on UnMuteSE.
		/// </summary>
		private Dictionary<AudioSource, float> _mutedVolumes = new Dictionary<AudioSource, float>();

		private void Awake()
		{
			this.FindDeep("MenuButton", true).GetComponent<Button>().onClick.AddListener(OpenMenu);
		}

		/// <summary>
		/// Slot n shows the unit at position n of party 0 (current_party_index n + 1). The totals
		/// start from the save data, so a resumed run shows what it had gathered.
		/// </summary>
		public void Initialize(SoloBattleField soloBattleField, List<FieldMapUnitVO> fieldMapUnitVOList)
		{
			_soloBattleField = soloBattleField;
			_faces = GetComponentsInChildren<Face>(true);
			for (int i = 0; i < _faces.Length; i++)
			{
				int partyIndex = i + 1;
				_faces[i].Initialize(soloBattleField, fieldMapUnitVOList.FirstOrDefault(vo => vo.currentPartyIndex == partyIndex));
				_faces[i].SetSlotNo(i);
			}

			SaveData saveData = SavableSingleton<SaveData>.Instance;
			_exp = saveData.rewardExp;
			_money = saveData.rewardMon;
			_itemNum = saveData.rewardItems.Sum(item => item.num);
			UpdateTotals();
		}

		public Face FindSlot(int slotNo)
		{
			return _faces.FirstOrDefault(face => face.slotNo == slotNo);
		}

		/// <summary>
		/// Counts a reward once its pop-up has been put away.
		/// </summary>
		public void AddReward(SoloBattleRewardVO.Reward reward)
		{
			switch (reward.kind)
			{
				case SoloBattleRewardVO.Kind.exp:
					_exp += reward.num;
					break;
				case SoloBattleRewardVO.Kind.money:
					_money += reward.num;
					break;
				default:
					_itemNum += reward.num;
					break;
			}
			UpdateTotals();
		}

		/// <summary>
		/// Silences the sound sources of the field (e.g. the walking units) while the field is
		/// left for a battle or the exit.
		/// </summary>
		public void MuteSE()
		{
			foreach (AudioSource source in _soloBattleField.GetComponentsInChildren<AudioSource>(true))
			{
				if (_mutedVolumes.ContainsKey(source)) continue;
				_mutedVolumes[source] = source.volume;
				source.volume = 0f;
			}
		}

		public void UnMuteSE()
		{
			foreach (var pair in _mutedVolumes)
			{
				if (pair.Key != null) pair.Key.volume = pair.Value;
			}
			_mutedVolumes.Clear();
		}

		/// <summary>
		/// Empties the faces, which also ends their HP/MP subscriptions.
		/// </summary>
		public void Dispose()
		{
			foreach (Face face in _faces)
			{
				face.Initialize(_soloBattleField, null);
			}
			_faces = new Face[0];
			surrender = null;
			_mutedVolumes.Clear();
		}

		private void UpdateTotals()
		{
			_expText.text = _exp.ToString();
			_moneyText.text = _money.ToString();
			_itemNumText.text = _itemNum.ToString();
		}

		/// <summary>
		/// The field menu lists the saved rewards as items; the window itself sorts out the souls.
		/// </summary>
		private void OpenMenu()
		{
			SaveData saveData = SavableSingleton<SaveData>.Instance;
			var rewards = saveData.rewardItems.Select(item => new SoloBattleRewardVO.Reward(SoloBattleRewardVO.Kind.item, item.num, item.code, item.rarity)).ToList();
			var window = (Instantiate(_menuWindowPrefab) as GameObject).GetComponent<SoloBattleFieldMenuWindow>();
			window.Initialize(saveData.rewardExp, saveData.rewardMon, rewards, () => {
				if (surrender != null) surrender();
			});
			window.SetTitle(App.core.currentRegionVO.name + " " + App.core.currentSoloBattleFieldVO.map_name);
			WindowManager.OpenWithModal(window, true);
		}
	}
}
