using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
	/// <summary>
	/// Base controller for a scrolling list. Before each enter it destroys the old content items,
	/// turns inertia on and calls the overridable scrollView, where subclasses add rows through
	/// addScrollItem. Before quitting it turns inertia off.
	/// </summary>
	public class SimpleScrollViewSceneController :SceneControllerBase {
		/// <summary>
		/// 追加予定のスクロールアイテム用プレハブ
		/// </summary>
		[SerializeField]
		private GameObject _listItemPrefab = null;

		/// <summary>
		/// スクロール対象
		/// </summary>
		[SerializeField]
		protected ScrollRect _scrollRect=null;
		private ScrollRect scrollRect
		{
			get{
				if(_scrollRect == null)
				{
					// Used only when the serialized field is unset; it looks for a child named
					// "ScrollView" under mainGO.
					_scrollRect = mainGO.FindDeep( "ScrollView" ).GetComponent<ScrollRect>();
				}
				return _scrollRect;
			}
		}


		protected override void Awake()
		{
			base.Awake();
			this.onBeforeEnter += () => {
				// Destroy is deferred to the end of the frame, so iterating the content while
				// destroying its children is allowed.
				foreach(RectTransform item in scrollRect.content){
					Destroy(item.gameObject);
				}
				this.scrollRect.inertia = true;
				this.scrollView();
			};

			this.onBeforeQuit += () => {
				this.scrollRect.inertia = false;
			};
		}

		// Disposeを呼ぶと破棄される。
		public override void Dispose(){
			base.Dispose();
		}

		public GameObject addScrollItem(){
			var listGO = Object.Instantiate (_listItemPrefab) as GameObject;
			// Passing false keeps the prefab's local layout instead of its world position under
			// the content.
			listGO.transform.SetParent (scrollRect.content, false);
			return listGO;
		}

		// スクロール開始時に使用されます
		public virtual void scrollView(){
		}
	}
}
