/*
 * Supplies item-related textures to the UI. Rarity backgrounds and icons, soul icons and envelope
 * icons are picked by index from textures assigned in the inspector, and an out-of-range index
 * falls back to the first entry. Asset-bundle item icons go through SetItemIcon. It shows a cached
 * texture at once, or shows the placeholder and queues the request. A single coroutine loop,
 * guarded by load_flg, then drains the queue one load at a time, fills a per-path cache, and
 * applies each texture only if the image still wants that path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core.AssetBundle;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI
{	
	public class ItemIconManager : MonoBehaviour {

		public Texture2D _bgCommon;
		public Texture2D _bgUnCommon;
		public Texture2D _bgRare;
		public Texture2D _bgSuperRare;
		public Texture2D _bgUltraRare;
		public Texture2D _iconCommon;
		public Texture2D _iconUnCommon;
		public Texture2D _iconRare;
		public Texture2D _iconSuperRare;
		public Texture2D _iconUltraRare;
		
		public Texture2D _almighty_soul;
		public Texture2D _sword_soul;
		public Texture2D _spear_soul;
		public Texture2D _axe_soul;
		public Texture2D _bow_soul;
		public Texture2D _magic_soul;
		public Texture2D _heal_soul;
	
		public Texture2D _question;
	
		public Texture2D _bgEnvelope;
		public Texture2D _iconHappyEnvelope1;
		public Texture2D _iconHappyEnvelope2;
		public Texture2D _iconHappyEnvelope3;
		public Texture2D _iconHappyEnvelope4;
		public Texture2D _iconHappyEnvelope5;

		/// <summary>
		/// Loaded textures keyed by asset path. An entry is written only when its path is absent.
		/// ClearItemIcon drops all entries at once.
		/// </summary>
		private Dictionary<string, Texture2D> itemIconTexturesMap = new Dictionary<string, Texture2D>();
		/// <summary>
		/// These arrays are built in Awake, so the getters below work only after Awake has run.
		/// </summary>
		private Texture2D[] _rairtyBackArray;
		private Texture2D[] _rairtyIconArray;
		private Texture2D[] _soulIconArray;
		private Texture2D[] _envelopeIconArray;

		/// <summary>
		/// Pending loads as (path, image) pairs, dequeued in arrival order by SetItemIconTextures.
		/// </summary>
		private Queue<KeyValuePair<string, RawImage>> iconsMap = new Queue<KeyValuePair<string, RawImage>>();
		/// <summary>
		/// True while a drain loop is running. Coroutines started during that time exit at once,
		/// and the running loop picks up their queued pairs.
		/// </summary>
		private bool load_flg = false;
		// The path each image was last asked to show while its load is queued.
		private Dictionary<RawImage, string> iconRequestMap = new Dictionary<RawImage, string>();

		/// <summary>
		/// The order of entries in each array sets which index a getter maps to. Index 0 is the
		/// common rarity, the almighty soul and the first envelope.
		/// </summary>
		void Awake() {
			this._rairtyBackArray = new Texture2D[] {
				this._bgCommon,
				this._bgUnCommon,
				this._bgRare,
				this._bgSuperRare,
				this._bgUltraRare,
			};
			this._rairtyIconArray = new Texture2D[] {
				this._iconCommon,
				this._iconUnCommon,
				this._iconRare,
				this._iconSuperRare,
				this._iconUltraRare,
			};
			this._soulIconArray = new Texture2D[] {
				this._almighty_soul,
				this._sword_soul,
				this._spear_soul,
				this._axe_soul,
				this._bow_soul,
				this._magic_soul,
				this._heal_soul,
			};
			this._envelopeIconArray = new Texture2D[] {
				this._iconHappyEnvelope1,
				this._iconHappyEnvelope2,
				this._iconHappyEnvelope3,
				this._iconHappyEnvelope4,
				this._iconHappyEnvelope5,
			};
		}

		/// <summary>
		/// Rarity is 1-based: rarity 3 gives index 2, which is _bgRare. Zero, negative values or
		/// values above 5 give _bgCommon.
		/// </summary>
		public Texture2D GetRarityBackTexture(int rarity) {
			Texture2D texture = null;
			var index = rarity - 1;
			if(index < 0 || index >= this._rairtyBackArray.Length) {
				texture = this._bgCommon;
			} else {
				texture = this._rairtyBackArray[index];
			}

			return texture;
		}

		public Texture2D GetRarityIconTexture(int rarity) {
			Texture2D texture = null;
			var index = rarity - 1;
			if(index < 0 || index >= this._rairtyBackArray.Length) {
				texture = this._iconCommon;
			} else {
				texture = this._rairtyIconArray[index];
			}

			return texture;
		}

		/// <summary>
		/// Kind is 0-based, unlike rarity. Any kind outside 0–6 gives the almighty soul texture.
		/// </summary>
		public Texture2D GetSoulIconTexture(int kind) {
			Texture2D texture = null;
			if(kind < 0 || kind >= this._soulIconArray.Length) {
				texture = this._almighty_soul;
			} else {
				texture = this._soulIconArray[kind];
			}
			
			return texture;
		}

		/// <summary>
		/// Matches the item code against the soul codes in game info. A bow soul code gives index
		/// 4, which is _bow_soul. A code matching none keeps index 0, the almighty soul.
		/// </summary>
		public Texture2D GetSoulIconTextureFromCode(int code) {
			var gameInfoVO = App.core.gameInfoVO;
			var index = 0;
			if(code == gameInfoVO.sword_soul_item_code) {
				index = 1;
			} else if(code == gameInfoVO.spear_soul_item_code) {
				index = 2;
			} else if(code == gameInfoVO.axe_soul_item_code) {
				index = 3;
			} else if(code == gameInfoVO.bow_soul_item_code) {
				index = 4;
			} else if(code == gameInfoVO.magic_soul_item_code) {
				index = 5;
			} else if(code == gameInfoVO.heal_soul_item_code) {
				index = 6;
			}

			return this.GetSoulIconTexture(index);
		}

		/// <summary>
		/// Rarity is 1-based here too: rarity 5 gives _iconHappyEnvelope5, and rarity 0 or 6 gives
		/// _iconHappyEnvelope1.
		/// </summary>
		public Texture2D GetEnvelopeIconTexture(int rarity) {
			var index = rarity - 1;
			Texture2D texture = null;
			if(index < 0 || index >= this._envelopeIconArray.Length) {
				texture = this._iconHappyEnvelope1;
			} else {
				texture = this._envelopeIconArray[index];
			}
			
			return texture;
		}
		
		public void SetItemIcon(RawImage icon, string path) {
			var keys = itemIconTexturesMap.Keys;
			
			// A path stored with a null texture counts as uncached, so it is loaded again.
			Texture2D cachedTexture = !keys.Contains(path) ? null : itemIconTexturesMap[path];
			if (cachedTexture != null) {
				icon.texture = cachedTexture;
				// Dropping the pending entry stops an earlier queued load for this image from
				// overwriting the cached texture when that load ends.
				this.iconRequestMap.Remove(icon);
				return;
			} else {
				icon.texture = _question;
				// Only the latest path per image is kept. If the image is given a new path before
				// its first load finishes, only the newest request gets applied.
				this.iconRequestMap[icon] = path;
			}

			var pair = new KeyValuePair<string, RawImage>(path, icon);
			this.iconsMap.Enqueue(pair);
			// A coroutine is started on every call; the load_flg check makes all but the running
			// one return immediately.
			this.StartCoroutine(this.SetItemIconTextures());
		}

		/// <summary>
		/// Each yield waits for a whole load before the next pair is dequeued, so pairs enqueued
		/// during a load are handled by the same loop.
		/// </summary>
		private IEnumerator SetItemIconTextures() {
			if (load_flg) {
				yield break;
			}

			load_flg = true;
			while (this.iconsMap.Count > 0) {
				var pair = this.iconsMap.Dequeue();
				yield return SetItemIconTexture (pair.Value, pair.Key);
			}

			load_flg = false;
		}

		private IEnumerator SetItemIconTexture(RawImage icon, string path) {
			yield return LoadAssetBundleAsync (path);
			// load完了の段階でキャッシュに存在しているかチェック
			string latestPath;
			// The texture is applied only if this image's latest request is still this path. A
			// destroyed image compares equal to null in Unity and is skipped.
			if(this.iconRequestMap.TryGetValue(icon, out latestPath) && latestPath == path) {
				this.iconRequestMap.Remove(icon);
				if(icon != null && this.itemIconTexturesMap.Keys.Contains(path)) {
					icon.texture = this.itemIconTexturesMap[path];
				}
			}
		}
		
		/// <summary>
		/// Does nothing for a cached path. A path that AssetBundleManager cannot find is logged and
		/// not cached, so the image keeps the placeholder.
		/// </summary>
		private IEnumerator LoadAssetBundleAsync(string path) {
			if(!this.itemIconTexturesMap.Keys.Contains(path)) {
				AssetBundleVO vo;
				if(AssetBundleManager.FindVO(path, out vo)) {
					var op = AssetBundleManager.LoadAssetAsync(vo);
					yield return StartCoroutine(op);
					if(op.IsDone()) {
						var asset = op.GetAsset<Texture2D>();
						// Checked again because another load of the same path may have finished
						// while this one was waiting.
						if(!this.itemIconTexturesMap.Keys.Contains(path)) {
							this.itemIconTexturesMap[path] = asset;
						}
						// The bundle is unloaded by name once its texture has been taken out.
						AssetBundleManager.UnloadAssetBundle(vo.asset_bundle_name);
					}
				} else {
					Debug.logger.LogError("Error", "not found asset bundle: " + path);
				}
			}
		}
		
		/// <summary>
		/// Only the texture cache is cleared; the queue and pending requests stay as they are.
		/// </summary>
		public void ClearItemIcon() {
			this.itemIconTexturesMap.Clear();
		}
	}
}
