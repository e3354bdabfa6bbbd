/*
 * Displays one summoned item as an envelope icon that an animation can reveal. SetData stores the
 * result item and a window flag, wires the button to the supplied callback, and sets the item
 * icon, the envelope background and a rarity-based envelope texture from the app's
 * itemIconManager. It also caches the SEContainer that Popup plays. Popup builds a tween chain and
 * returns it for the caller to run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;

namespace Scenes.SummonMenu.Item {
	public class SummonItemIcon : MonoBehaviour {
		private GachaResultItemVO _gachaResultItemVO;
		public GachaResultItemVO gachaResultItemVO {
			get { return _gachaResultItemVO; }
		}
		[SerializeField]
		private Button _button;
		[SerializeField]
		private GameObject _envelopIconGO;
		[SerializeField]
		private GameObject _itemIconGO;
		[SerializeField]
		private RawImage _envelopIconImage;
		[SerializeField]
		private ItemIcon _itemIcon;
		[SerializeField]
		private GameObject _appearEffectGO;
		[SerializeField]
		private GameObject _newCherryGO;

		private SEContainer _seContainer;

		/// <summary>
		/// The public field and the read-only property expose the same flag that SetData assigns.
		/// </summary>
		public bool _openWindowFlg = false;
		public bool openWindowFlg {
			get { return _openWindowFlg; }
		}

		/// <summary>
		/// SetData must run before Popup, which uses the _seContainer cached here.
		/// </summary>
		public void SetData(GachaResultItemVO gachaResultItemVO, bool openWindowFlg, Action<GachaResultItemVO> onClick) {
			_gachaResultItemVO = gachaResultItemVO;
			_openWindowFlg = openWindowFlg;
            _button.onClick.AddListener(() => {
                onClick(gachaResultItemVO);
            });
			_itemIcon.SetItemIcon(gachaResultItemVO.itemVO);			
			_envelopIconGO.GetComponent<RawImage>().texture = App.Instance.itemIconManager._bgEnvelope;
			_envelopIconImage.texture = App.Instance.itemIconManager.GetEnvelopeIconTexture(gachaResultItemVO.itemVO.rarity);
			_seContainer = GetComponent<SEContainer> ();
		}

		public GoTweenChain Popup() {
			GoTweenChain chain = new GoTweenChain ();
			// The sound effect plays when the chain begins, not when Popup is called.
			chain.setOnBeginHandler (tween => {
				_seContainer.PlaySE ();
			});
			//演出
			GoTweenConfig config = new GoTweenConfig ();
			// First step: the appear effect grows to 1.5 scale over 0.3 seconds with a cubic
			// ease-out.
			config.vector3Prop ("localScale", new Vector3 (1.5f, 1.5f, 1));
			config.easeType = GoEaseType.CubicOut;
			chain.append(Go.to(_appearEffectGO.transform, 0.3f, config));

			// Second step runs three tweens together for 0.25 seconds. The effect and envelope
			// shrink to 0 while the item icon scales to 1, replacing the envelope with the item.
			GoTweenFlow flow = new GoTweenFlow ();
			flow.insert (0, _appearEffectGO.transform.scaleTo (0.25f, 0));
			flow.insert (0, _envelopIconGO.transform.scaleTo (0.25f, 0));
			flow.insert (0, _itemIconGO.transform.scaleTo (0.25f, 1));
			// The new marker is hidden as soon as Popup is called, before the chain plays.
			_newCherryGO.SetActive (false);
			chain.append (flow);

			return chain;
		}

		/// <summary>
		/// Clears the cached references and button listeners, then destroys this icon's GameObject.
		/// </summary>
		public void Dispose() {
			_seContainer = null;
			_gachaResultItemVO = null;
			_button.onClick.RemoveAllListeners();
			Destroy(this.gameObject);
		}
	}
}
