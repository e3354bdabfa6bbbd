/*
 * Fills a passive ability tooltip with the ability's name and description, and each frame sizes
 * the content to the height of those two texts plus a margin. Build instantiates the manager's
 * prefab and initializes it, and DisposeToolTip destroys the object after the close animation.
 */
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{

	public class PassiveAbilityToolTip : ToolTipBase
	{
		private const float BUFFER_HEIGHT = 40f;
		
		[SerializeField] private RectTransform _passiveAbilityNameRT;
		[SerializeField] private RectTransform _descriptionTextRT;
		private PassiveAbilityVO _passiveAbilityVO;
		
		public PassiveAbilityToolTip ()
		{
		}
		
		public static PassiveAbilityToolTip Build (PassiveAbilityVO passiveAbilityVO)
		{
			GameObject prefab = ToolTipManager.passiveAbilityToolTipPrefab;
			
			PassiveAbilityToolTip tooltip = ((GameObject)UnityEngine.Object.Instantiate (prefab)).GetComponent<PassiveAbilityToolTip> ();
			
			tooltip.Initialize (passiveAbilityVO);
			return tooltip;
		}
		
		/// <summary>
		/// Both RectTransforms come from serialized fields, so the prefab must assign them.
		/// </summary>
		private void Initialize (PassiveAbilityVO passiveAbilityVO)
		{
			_passiveAbilityVO = passiveAbilityVO;
			
			_passiveAbilityNameRT.FindDeep ("PassiveAbilityNameText").GetComponent<Text> ().text = _passiveAbilityVO.name;
			_descriptionTextRT.GetComponent<Text> ().text =_passiveAbilityVO.description;
		}
		
		private void Update ()
		{
			float height;
			
			// Recomputed every frame so the height follows the description text as its size
			// changes.
			height = _passiveAbilityNameRT.sizeDelta.y + _descriptionTextRT.sizeDelta.y;
			transform.FindDeep ("Content").GetComponent<LayoutElement> ().preferredHeight = height + BUFFER_HEIGHT;
		}
		
		public override void DisposeToolTip ()
		{
			base.DisposeToolTip ();
			Destroy (gameObject);
		}
	}
}
