/*
 * Downloads an image from a URL with UniRx's ObservableWWW and shows it as the sprite of the Image
 * on the same GameObject. Each successful load destroys the sprite and texture from the previous
 * load before keeping the new pair. The download subscription is disposed when the GameObject is
 * destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Jalriren.Core.AssetBundle;
using Jalriren.Core;


namespace Jalriren.UI {
    public class WWWTexture : MonoBehaviour
    {
        private Texture2D loadedTexture;
        private Sprite loadedSprite;
        public void setTexture(string Url) {
            var ScheduledNotifier = new ScheduledNotifier<float>();
            var subscription = ObservableWWW.GetWWW(Url, null, ScheduledNotifier)
                       .Subscribe(
                           ((Action<WWW>)((www) =>
                            {
                                var texture = www.texture;
                                // The old sprite is destroyed before the texture it was built
                                // from; without these two lines every reload would leave the
                                // previous assets alive.
                                if (loadedSprite != null) Destroy(loadedSprite);
                                if (loadedTexture != null) Destroy(loadedTexture);
                                loadedTexture = texture;
                                // Uses the whole texture as the sprite rect with a centre pivot,
                                // e.g. a 256x128 image gives Rect(0, 0, 256, 128) and pivot (0.5,
                                // 0.5).
                                loadedSprite = Sprite.Create(texture, new Rect(0f, 0.0f, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f));
                                GetComponent<Image>().sprite = loadedSprite;
                            })),
                           ((Action<Exception>)((WWWErrorException) =>
                            {
                                Debug.logger.Log((object)WWWErrorException);  //エラー時の挙動
                            }))
                       );
            // Each setTexture call adds its own OnDestroy subscription, so a download still
            // pending when the object dies is disposed along with it.
            this.OnDestroyAsObservable()
                        .Subscribe(_ =>
                                   {
                                    subscription.Dispose();
                                   }
            );
        }
    }
}
