/*
 * Shows an enchant result as text. Awake finds the result label and points the return button at
 * the enchant target equipment list. Initialize, which needs Awake to have run, writes the enchant
 * description under a result heading.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class EnchantResultSceneController : SceneControllerBase
	{
		private EnchantInfoVO _enchantInfoVO;

		private Text _resultText;

		public override string sceneName
		{
			get { return "EnchantResult"; }
		}

		protected override void Awake()
		{
			base.Awake();
			_resultText = this.FindDeep("ResultText", true).GetComponent<Text>();

			this.onReturnButtonClickDefault += EnchantTargetEquipmentListSceneController.Load;
		}

		public void Initialize(EquipmentVO equipmentVO, EnchantInfoVO enchantInfoVO)
		{
			_enchantInfoVO = enchantInfoVO;
			_resultText.text = "付呪結果：\n" + _enchantInfoVO.description;
		}

		public override void Dispose()
		{
			_enchantInfoVO = null;
			base.Dispose();
		}
	}
}
