/*
 * Holds the single tooltip host and the prefabs that the static Build methods read. Open parents a
 * built tooltip under the host, starts its animation, records it as the current tooltip and places
 * it beside the pointer. While a current tooltip exists, each frame closes it when a new press
 * begins or when no button is held. Otherwise, when chasing is on, the frame keeps it beside the
 * pointer.
 */
using UnityEngine;
using System;

using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class ToolTipManager : MonoBehaviour {

		private const float DEFAULT_ANIMATION_SEC = 0.15f;
		
		private static ToolTipManager _instance;
		
		/// <summary>
		/// Found lazily with FindObjectOfType and kept across scene loads with DontDestroyOnLoad.
		/// </summary>
		public static ToolTipManager instance {
			get {
				if(_instance == null) {

					_instance = FindObjectOfType<ToolTipManager>();
					UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}
		
		private static GameObject _windowsParentGO;
		
		[SerializeField] GameObject __passiveAbilityToolTipPrefab;
		private static GameObject _passiveAbilityToolTipPrefab;
		public static GameObject passiveAbilityToolTipPrefab { get { return _passiveAbilityToolTipPrefab; } }
		
		[SerializeField] GameObject __activeAbilityToolTipPrefab;
		private static GameObject _activeAbilityToolTipPrefab;
		public static GameObject activeAbilityToolTipPrefab { get { return _activeAbilityToolTipPrefab; } }	

		[SerializeField] GameObject __equipmentToolTipPrefab;
		private static GameObject _equipmentToolTipPrefab;
		public static GameObject equipmentToolTipPrefab { get { return _equipmentToolTipPrefab; } }
		
		[SerializeField] GameObject __strategyToolTipPrefab;
		private static GameObject _strategyToolTipPrefab;
		public static GameObject strategyToolTipPrefab { get { return _strategyToolTipPrefab; } }

		static ToolTipBase _currentToolTip;
		static bool _isChaseFinger;
		
		/// <summary>
		/// The serialized prefabs are copied into static fields so the static Build methods can
		/// read them. Build therefore needs this Awake to have run first.
		/// </summary>
		private void Awake()
		{
			
			_passiveAbilityToolTipPrefab = __passiveAbilityToolTipPrefab;
			_activeAbilityToolTipPrefab = __activeAbilityToolTipPrefab;
			_equipmentToolTipPrefab = __equipmentToolTipPrefab;
			_strategyToolTipPrefab = __strategyToolTipPrefab;
		}
		
		private void Update()
		{
			if (_currentToolTip != null) {
				// The tooltip survives only while the press that opened it is held. A fresh press
				// or a release calls AnimationClose, which does nothing unless the tooltip is
				// Opened.
				if (Input.GetMouseButtonDown (0) || !Input.GetMouseButton (0)) {

					_currentToolTip.AnimationClose ();
				}
			}
			
			if (_currentToolTip != null && Input.GetMouseButton (0) && _isChaseFinger) {
				UpdateCurrentPos (Input.mousePosition.x, Input.mousePosition.y);
			}
		}

		/// <summary>
		/// Sets the pivot to the corner nearest the screen centre, so the box opens toward the
		/// centre, and then clamps it inside the screen. For example, with a width of 1000 and a
		/// tooltip 800 wide, x = 300 gives pivot x 0, and because 300 + 800 &gt;= 1000, newX
		/// becomes 200. On the right half the pivot is 1, and an x no greater than the width is
		/// raised to the width.
		/// </summary>
		public static void UpdateCurrentPos(float mousePosX, float mousePosY)
		{
			float x, y;
			var transform = _currentToolTip.transform as RectTransform;

			if (mousePosX <= Screen.width / 2) {
				x = 0;
			} else {
				x = 1;
			}
			if (mousePosY <= Screen.height / 2) {
				y = 0;
			} else {
				y = 1;
			}
			transform.pivot = new Vector2(x, y);

			var newX = mousePosX;
			if (mousePosX <= Screen.width / 2 && newX + transform.sizeDelta.x >= Screen.width) {
				newX = Screen.width - transform.sizeDelta.x;
			} else if (mousePosX >= Screen.width / 2) {
				if (newX - transform.sizeDelta.x <= 0) {
					newX = transform.sizeDelta.x;
				}
			}
			var newY = mousePosY;

			if (mousePosY <= Screen.height / 2 && newY + transform.sizeDelta.y >= Screen.height) {
				newY = Screen.height - transform.sizeDelta.y;
			} else if (mousePosY >= Screen.height / 2) {
				if (newY - transform.sizeDelta.y <= 0) {
					newY = transform.sizeDelta.y;
				}
			}

			transform.position = new Vector2(newX, newY);
		}

		/// <summary>
		/// Does nothing while another tooltip is current. worldPositionStays false makes the
		/// tooltip keep its local layout under the host.
		/// </summary>
		public static void Open(ToolTipBase tooltip, bool isChaseFinger = true)
		{
			if(_currentToolTip != null) {
				return;
			}
			
			
			tooltip.transform.SetParent(instance.transform, false);
			tooltip.AnimationOpen(DEFAULT_ANIMATION_SEC);
			_currentToolTip = tooltip;
			_isChaseFinger = isChaseFinger;
			UpdateCurrentPos (Input.mousePosition.x, Input.mousePosition.y);
		}

		/// <summary>
		/// Destroys every child of the host, which includes all tooltips that Open has parented
		/// there.
		/// </summary>
		public static void CloseAll() {
			foreach(Transform child in instance.transform) {
				Destroy(child.gameObject);
			}
		}

		public static void OpenEquipmentToolTip(VO.EquipmentVO equipmentVO, bool isChaseFinger = true) {
			// Skips items that are null, have zero enchantments or have an empty description.
			if (equipmentVO == null || equipmentVO.enchant_count == 0 || equipmentVO.enchant_description == string.Empty)
			{
				return;
			}
			UI.EquipmentToolTip tooltip = UI.EquipmentToolTip.Build(equipmentVO);
			Open(tooltip, isChaseFinger);
		}
	}
	
}
