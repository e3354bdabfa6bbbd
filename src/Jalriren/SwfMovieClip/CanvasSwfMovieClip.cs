/*
 * Draws one sprite-sheet frame at a time into a RawImage on a UI canvas by setting its UV
 * rectangle, size and anchored position from the frame's pattern and anchor. Initialize assigns
 * the texture and hides the image, and Draw shows it again for any frame that has a pattern.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SwfMovieClip
{
    [RequireComponent(typeof(RawImage))]
    public class CanvasSwfMovieClip : SwfMovieClipBase
    {
        private const float reverseXOffSet = 64f;
        private RectTransform _rectTransform;
        private RawImage _rawImage;
        private Vector2 _sizeDelta = new Vector2();
        private Vector2 _pos = new Vector2();
        private Rect _rect = new Rect();

        public Vector2 pos { get; set; }

        public override void Initialize(Texture2D texture2D, MotionData motionData)
        {
            _motionData = motionData;
            _texture2D = texture2D;
            if (_rawImage == null)
            {
                _rawImage = GetComponent<RawImage>();
            }
            _rawImage.texture = _texture2D;
            _rawImage.enabled = false;
        }

        /// <summary>
        /// The RectTransform is fetched only here, so Draw depends on Start having run; Initialize
        /// may already have cached the RawImage.
        /// </summary>
        protected override void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            if (_rawImage == null)
            {
                _rawImage = GetComponent<RawImage>();
            }
        }

        public void SetInitPos(Vector2 p)
        {
            this.pos = p;
        }

        public override void Clear()
        {
            _rawImage = null;
            _rectTransform = null;
            base.Clear();
        }

        protected override void Draw(Frame frame)
        {
            if (frame == null)
            {
                return;
            }

            if (_motionData == null)
            {
                return;
            }

            var patternIndex = frame.pattern;
            // A pattern of -1 is a blank frame: the image is hidden and nothing else changes.
            if (patternIndex == -1)
            {
                _rawImage.enabled = false;
                return;
            }
            _rawImage.enabled = true;

            var pattern = _motionData.patterns[patternIndex];
            var px = pattern.tx;
            var py = pattern.ty;
            var pwidth = pattern.width;
            var pheight = pattern.height;
            var ax = frame.anchorx;
            var ay = frame.anchory;

            var tWidth = _motionData.header.textureWidth;
            var tHeight = _motionData.header.textureHeight;

            // V is flipped because pattern y counts down from the texture top; a reversed frame
            // starts at the pattern's right edge with a negative width. For a 512-square texture
            // and a 128 by 64 pattern at (64, 0), the normal rect is (0.125, 0.875, 0.25, 0.125),
            // and the reversed one starts x at 0.375 with width -0.25.
            if (reverse)
            {
                _rect.Set((px + pwidth) / (float)tWidth, (tHeight - (py + pheight)) / (float)tHeight, -pwidth / (float)tWidth, pheight / (float)tHeight);
            }
            else
            {
                _rect.Set(px / (float)tWidth, (tHeight - (py + pheight)) / (float)(tHeight), pwidth / (float)tWidth, pheight / (float)(tHeight));
            }

            _rawImage.uvRect = _rect;

            _sizeDelta.Set(pwidth, pheight);
            _rectTransform.sizeDelta = _sizeDelta;

            // Mirrored frames pivot at the top right and subtract the anchor, so the net x shift
            // is +96 instead of -32; y is the same either way.
            if (reverse)
            {
                _pos.Set(this.pos.x - ax + reverseXOffSet + 32f, this.pos.y - ay + 16f);
                _rectTransform.pivot = new Vector2(1f, 1f);
            }
            else
            {
                _pos.Set(this.pos.x + ax - reverseXOffSet + 32f, this.pos.y - ay + 16f);
                _rectTransform.pivot = new Vector2(0f, 1f);
            }

            _rectTransform.anchoredPosition = _pos;
        }
    }
}
