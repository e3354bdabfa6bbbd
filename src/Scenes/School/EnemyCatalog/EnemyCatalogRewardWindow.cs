/*
 * A modal window showing a soul icon and its name; closing it plays the close animation and
 * reopens the enemy catalog list scene with freshly fetched data, and disposing it destroys its
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.Util;

namespace Scenes.School.EnemyCatalog {
    public class EnemyCatalogRewardWindow : WindowBase {
	    #region Fields, Properties

        [SerializeField]
        private RawImage _soulIconImage;

        [SerializeField]
        private Text _soulNameText;

        #endregion

	     #region Public methods

        public void SetData(Texture2D soulIconImage, string soulNameText) {
            _soulIconImage.texture = soulIconImage;
            _soulNameText.text = soulNameText;
        }

        public void OnClickCloseButton() {
            AnimationClose();
            EnemyCatalogListSceneController.Load();
        }

        protected override void Dispose() {
            base.Dispose();
            Destroy(this.gameObject);
        }

        #endregion
    }
}
