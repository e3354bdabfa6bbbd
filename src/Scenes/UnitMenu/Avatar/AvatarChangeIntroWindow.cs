/*
 * Modal window showing one face-scene sprite, set on the child image named UnitFaceScene; Dispose
 * also destroys the window's GameObject.
 */
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.Avatar
{
    public class AvatarChangeIntroWindow : WindowBase
	{
        public void Initialize(Sprite sprite)
        {
            var image = this.FindDeep("UnitFaceScene", true).GetComponent<Image>();
            image.sprite = sprite;
        }

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
