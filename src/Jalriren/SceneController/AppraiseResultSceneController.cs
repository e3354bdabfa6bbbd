/*
 * Shows the outcome of an appraisal in a modal result window once the scene finishes entering, and
 * lets the player retry from that window as many times as they like. Initialize has to store both
 * VOs before the enter handler runs, because that handler passes them to the window. Icon texture
 * holders are created on entry, shared by every window including retried ones, and destroyed in
 * Dispose. The window is closed with its animation just before the scene quits.
 */
using Jalriren.VO;
using UnityEngine;
using Jalriren.Core;
using Scenes.ItemMenu.Appraisement;
using Jalriren.Effect;
using Jalriren.Util;
using Jalriren.UI;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	public class AppraiseResultSceneController : SceneControllerBase {
	public override string sceneName { get { return "AppraiseResult"; } }
	public override DisplayType displayType { get { return DisplayType.Main; } }

	/// <summary>
	/// Set only by Initialize and handed unchanged to every result window, including windows opened
	/// by retries.
	/// </summary>
	AppraisementVO _appraisementVO;
	AppraisementResultVO _appraisementResultVO;

	[SerializeField] GameObject _appraisementEffectPrefab;
	[SerializeField] GameObject _appraisementResultWindowPrefab;
	AppraisementResultWindow _appraisementResultWindow;

	[SerializeField] GameObject _equipmentIconTexturesPrefab;
	EquipmentIconTextures _equipmentIconTextures;

	[SerializeField] GameObject _itemIconTexturesPrefab;
	ItemIconTextures _itemIconTextures;

	protected override void Awake() {
		base.Awake();

		// Runs after entry completes. The window receives whatever Initialize stored, so the VOs
		// must already be set by then.
		onEnterComplete += () => {
			_equipmentIconTextures = Instantiate (_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures> ();
			_itemIconTextures = Instantiate (_itemIconTexturesPrefab).GetComponent<ItemIconTextures> ();

			_appraisementResultWindow = Instantiate (_appraisementResultWindowPrefab).GetComponent<AppraisementResultWindow> ();
			_appraisementResultWindow.Initialize (
				_appraisementResultVO,
				_appraisementVO,
				(int newAppraiseResult_id) => {
					// The window reports the id of the result to retry. Retry builds the next
					// window with this same callback, so retries can chain without limit.
					Retry(newAppraiseResult_id);
				},
				_equipmentIconTextures,
				_itemIconTextures
			);
			WindowManager.OpenWithModal (_appraisementResultWindow);
			};

		onBeforeQuit += () => {
			// Guards the case where entry never completed, or the reference was already cleared,
			// so there is no window to close.
			if (_appraisementResultWindow != null) {
				_appraisementResultWindow.AnimationClose ();
				_appraisementResultWindow = null;
			}
		};
	}

	public void Initialize(AppraisementVO appraisementVO, AppraisementResultVO appraisementResultVO) {
		_appraisementVO = appraisementVO;
		_appraisementResultVO = appraisementResultVO;
	}

	/// <summary>
	/// The new window opens only after the server result, the inventory reload and the effect have
	/// all finished, in that order. Reassigning the field makes onBeforeQuit close the newest
	/// window.
	/// </summary>
	void Retry(int appraisementResultVO_id) {
		App.proxy.appraiseProxy.Retry (appraisementResultVO_id, 
			(AppraisementResultVO appraisementResultVO) => {
				App.proxy.inventoryProxy.LoadInventory(() => {
					EffectManager.PlayEffect(_appraisementEffectPrefab, () => {
						_appraisementResultWindow = Instantiate (_appraisementResultWindowPrefab).GetComponent<AppraisementResultWindow> ();
						_appraisementResultWindow.Initialize (
							appraisementResultVO,
							_appraisementVO,
							(int newAppraisementResultVO_id) => {
								Retry(newAppraisementResultVO_id);
							},
							_equipmentIconTextures,
							_itemIconTextures
						);
						WindowManager.OpenWithModal (_appraisementResultWindow);
					});
				});
			}
		);
	}

	/// <summary>
	/// Result windows are not destroyed here; they are closed in onBeforeQuit. The null checks make
	/// a repeated call leave the textures alone.
	/// </summary>
	public override void Dispose() {
		_appraisementResultVO = null;
		_appraisementVO = null;

		if (_equipmentIconTextures != null) {
			GameObject.Destroy (_equipmentIconTextures.gameObject);
			_equipmentIconTextures = null;
		}

		if (_itemIconTextures != null) {
			GameObject.Destroy (_itemIconTextures.gameObject);
			_itemIconTextures = null;
		}

		base.Dispose();
	}
	}
}
