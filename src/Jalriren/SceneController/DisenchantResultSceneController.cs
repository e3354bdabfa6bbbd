/*
 * Result screen that names the disenchanted equipment and the removed enchantment. Returning
 * reloads all equipment through the inventory proxy before loading the target list scene, so the
 * list is rebuilt from the reloaded data.
 */
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
namespace Jalriren.SceneController{
	public class DisenchantResultSceneController : SceneControllerBase {
		
		private EnchantInfoVO _deletedEnchantInfoVO;
		
		private Text _resultText;
		
		public override string sceneName { get { return "DisenchantResult"; } }
		
		protected override void Awake () {
			base.Awake ();
			// ResultText must exist under this object when Awake runs, since Initialize writes to
			// it directly.
			_resultText = this.FindDeep ("ResultText").GetComponent<Text>();
			onReturnButtonClickDefault += () => {
				App.proxy.inventoryProxy.LoadAllEquipments (() => {
					SceneLoader.Instance.LoadSceneAsync ("DisenchantTargetEquipmentList");
				});
			};
		}
		
		public void Initialize (EquipmentVO disenchantedEquipmentVO, EnchantInfoVO deletedEnchantInfoVO) {
			_deletedEnchantInfoVO = deletedEnchantInfoVO;
			_resultText.text =  "装備品名：" + disenchantedEquipmentVO.name + "\n" + "解呪内容：" + _deletedEnchantInfoVO.description;
		}
		
		public override void Dispose () {
			_deletedEnchantInfoVO = null;
			base.Dispose ();
		}
		
	}
		
}
