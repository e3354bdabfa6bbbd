/*
 * Modal window shown when using a skill book fails. Closing it clears all effects, plays the close
 * animation and loads the ItemList scene, and disposal destroys its GameObject.
 */
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.SceneController;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class AcquireFailureWindow : WindowBase
    {
        public void OnClickCloseButton()
        {
            EffectManager.ClearAllEffects();
            AnimationClose();
            SceneLoader.Instance.LoadSceneAsync("ItemList");
        }

        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
    }
}
