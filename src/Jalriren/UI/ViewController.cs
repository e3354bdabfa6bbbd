/*
 * Base view component that lazily caches its RectTransform and exposes a Title for subclasses to
 * override. The base Title is always empty and discards assignments.
 */
using UnityEngine;


namespace Jalriren.UI {
    [RequireComponent(typeof(RectTransform))]
    public class ViewController : MonoBehaviour
    {
        public  virtual string Title
        {
            get { return string.Empty; }
            set { }
        }

        private       RectTransform cachedRectTransform;
        /// <summary>
        /// RequireComponent keeps a RectTransform on the object, so the first lookup finds one and
        /// later reads reuse the cached field.
        /// </summary>
        public  RectTransform CachedRectTransform
        {
            get
            {
                if (this.cachedRectTransform == null)
                {
                    this.cachedRectTransform = GetComponent<RectTransform>();
                }
                return this.cachedRectTransform;
            }
        }
    }
}
