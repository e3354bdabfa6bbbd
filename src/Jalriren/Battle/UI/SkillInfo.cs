using UnityEngine;
using UnityEngine.UI;
using Jalriren.Battle.Unit;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.UI
{
	/// <summary>
	/// Box that explains the skill being chosen: its icon, frame, name, MP and description, the face
	/// of the unit casting it and the name of the target picked.
	/// </summary>
	public class SkillInfo : MonoBehaviour
	{
		public RawImage icon;
		public RawImage frame;
		public RawImage targetKind;
		public Text skillName;
		public Text mp;
		public Text description;
		public Image faceImage;
		public Text targetName;

		private SkillIconAsset _skillIcons;
		private FaceIconAsset _faceIcons;

		public void Init(SkillIconAsset a_skillIcons, FaceIconAsset a_faceIcons)
		{
			_skillIcons = a_skillIcons;
			_faceIcons = a_faceIcons;
			Hide();
		}

		/// <summary>Shows the skill of the unit; without an icon the skill's loaded icon is used.</summary>
		public void Show(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO, Texture2D a_icon = null)
		{
			gameObject.SetActive(true);
			icon.texture = a_icon != null ? a_icon : BattleAssets.Instance.GetAsset<Texture2D>(AssetBundlePaths.skill_icon_path + a_activeAbilityVO.icon_name);
			frame.texture = _skillIcons.GetFrame(a_activeAbilityVO);
			targetKind.texture = _skillIcons.GetTargetKind(a_activeAbilityVO);
			skillName.text = a_activeAbilityVO.name;
			mp.text = a_activeAbilityVO.mp.ToString();
			description.text = a_activeAbilityVO.description;
			faceImage.sprite = _faceIcons.GetShikihimeSprite(a_unitVO.face_icon_image_path);
			targetName.text = string.Empty;
		}

		/// <summary>Adds the target picked for the skill shown.</summary>
		public void ShowSkillAndTargetInfo(ActiveAbilityVO a_activeAbilityVO, BattleTargetLow a_targetLow)
		{
			gameObject.SetActive(true);
			skillName.text = a_activeAbilityVO.name;
			targetName.text = a_targetLow != null ? a_targetLow.targetName : string.Empty;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
