/*
 * Specializes the drag icon for an active ability: SetData fills the attached SkillIcon and stores
 * the ability and its slot, SetDragIcon passes the drag callbacks to the base Initialize, and a
 * press opens the ability's tooltip just before the base class attaches the icon to the pointer.
 */
using UnityEngine;
using Jalriren;
using System;
using Jalriren.VO;
using Jalriren.Util;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.UI {
	[RequireComponent (typeof(SkillIcon))]
	public class ActiveAbilityDragIcon : DragIcon
	{
		#pragma warning disable 4014 

		//===== Serialize Field =====

		[SerializeField]
		private SkillIcon _skillIcon;

		[SerializeField]
		private Material _graySceleMat;



		//===== Variables =====
		private ActiveAbilityVO _activeAbilityVO;
		/// <summary>
		/// Holds -1 when SetData is called without a slot argument.
		/// </summary>
		private int _inEquipSlot;
		
		// ===== public member =====

		public ActiveAbilityVO activeAbilityVO{
			get{
				return _activeAbilityVO;
			}
		}

		public int inEquipSlot{
			get{
				return _inEquipSlot;
			}
		}

		public void SetData(ActiveAbilityVO activeAbilityVO, Texture2D texture, SkillIconAsset skillIconAsset, bool ableToEquip, int inEquipSlot = -1)
		{
			_activeAbilityVO = activeAbilityVO;

			_skillIcon.SetData(_activeAbilityVO, texture, skillIconAsset);
			// Only a false ableToEquip touches the material; true leaves whatever material the
			// SkillIcon already has.
			if(ableToEquip == false) _skillIcon.SetMaterial(_graySceleMat);
			_inEquipSlot = inEquipSlot;
		}
		
		
		public void SetDragIcon(Action onStartDragCallBack = null, Action onEndDragCallBack = null, bool attach = false)
		{
			Initialize(onStartDragCallBack, onEndDragCallBack, attach);
		}
		
		#region virtual method
		protected override void OnPointerDownInternal()
		{
			//Open
			SceneController.ToolTipManager.Open(ActiveAbilityToolTip.Build(_activeAbilityVO, true),true);
		}

		#endregion

	} //class 

} //namespace
