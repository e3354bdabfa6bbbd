/*
 * Shows a confirmation step before a skill book summon and then starts that summon. Initialize
 * chooses the point cost and the number of executions from gameInfoVO, using the chain values when
 * chainNum is above 1. It writes the held points, the cost and the count into the texts. When the
 * cost exceeds the player's points, it disables the summon button. On a press, the window closes
 * and the same chainNum test picks a single Lot request leading to the "ItemSummon" scene, or a
 * chain request leading to "ChainItemSummon". Initialize must run first, because it is the only
 * place _chainNum is set.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// スキルブック追加召喚実行確認ウィンドウ
	/// </summary>
	public class ConfirmSkillBookSummonWindow : WindowBase
	{
		[SerializeField]
		private Text _havePowerNum;
		[SerializeField]
		private Text _usePowerNum;
		[SerializeField]
		private Text _explainText;
		[SerializeField]
		private ColorOutlinedTextButton _summonButton;
		[SerializeField]
		private Text _summonChainNum;
		//召喚連続可能デフォルト値
		private int _chainNum;

		/// <summary>
		/// 実行確認ウィンドウを表示する.
		/// </summary>
		/// <param name="chainNum">連続召喚の可能/不可.</param>
		public void Initialize(int chainNum)
		{
			// Stored because OnClickSummonButton repeats the same greater-than-1 test to pick the
			// request and the scene.
			_chainNum = chainNum;

			//信仰ポイントの消費量.
			int pointNum = App.core.gameInfoVO.require_skill_book_gacha_charge_point;
			//召喚実行回数.
			int execCount = 1;
			//連続で追加召喚の場合の消費ポイントと召喚実行回数.
			if (_chainNum > 1)
			{
				// For example, chainNum 1 keeps the single cost and an execCount of 1, while
				// chainNum 2 or more switches both values to the chain settings.
				pointNum = App.core.gameInfoVO.require_chain_skill_book_gacha_charge_point;
				execCount = App.core.gameInfoVO.chain_skill_book_gacha_exec_count;
			}

			_havePowerNum.text = App.core.playerVO.point.ToString();
			_usePowerNum.text = pointNum.ToString();
			_summonChainNum.text = "召喚" + execCount.ToString() + "回：";

			//召喚実行可否.
			if (pointNum > App.core.playerVO.point)
			{
				// Only the shortfall case touches the color, the message and the button; otherwise
				// they keep whatever state the prefab gives them.
				_explainText.color = Utils.ConvertHexToColor(0xFF4E4EFFu);
				_explainText.text = "神力が不足しています";
				_summonButton.interactable = false;
			}
		}

		/// <summary>
		/// 実施ボタン押下.
		/// </summary>
		public void OnClickSummonButton()
		{
			// The close animation starts first; the Lot callback that loads the next scene runs
			// later.
			AnimationClose();
			//追加召喚可否
			if (_chainNum > 1)
			{
				StartSkillBookChainSummon();
			}
			else
			{
				StartSkillBookSummon();
			}
		}

		/// <summary>
		/// ウィンドウ閉じるボタン押下.
		/// </summary>
		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			// After base cleanup the whole GameObject is destroyed, so a closed window is not
			// reused.
			Destroy(gameObject);
		}

		/// <summary>
		/// スキルブック召喚実行.
		/// </summary>
		private void StartSkillBookSummon()
		{
			App.proxy.summonProxy.Lot(3, 1, (gachaResultVO) =>
			{
				SceneLoader.Instance.LoadSceneAsync("ItemSummon", (controller) =>
				{
					ItemSummonSceneController itemController = (ItemSummonSceneController)controller;
					itemController.Initialize(gachaResultVO, 3);
				});
			});
		}

		/// <summary>
		/// スキルブック召喚実行(追加召喚).
		/// </summary>
		private void StartSkillBookChainSummon()
		{
			// The execution count is read again from gameInfoVO at press time, so it matches what
			// Initialize displayed only if that value has not changed.
			App.proxy.summonProxy.Lot(3, App.core.gameInfoVO.chain_skill_book_gacha_exec_count, delegate(GachaResultVO gachaResultVO)
			{
				SceneLoader.Instance.LoadSceneAsync("ChainItemSummon", delegate(SceneControllerBase controller)
				{
					ChainItemSummonSceneController sceneController = (ChainItemSummonSceneController)controller;
					sceneController.Initialize(gachaResultVO, 3);
				});
			});
		}
	}
}
