/*
 * Plays frame animations described by MotionData, a serializable set of texture patterns and named
 * motions made of keyframes and events; subclasses draw each frame. Each Update draws the latest
 * keyframe at or before the frame counter. Unless stopped, it then fires the event callback and
 * advances the counter by fps times the frame time. At the end of a motion, a looping clip
 * restarts the same motion and carries over whole overshoot frames, while a non-looping clip holds
 * its last frame; either way onFinish runs. GotoAndPlay picks the motion by name and resets the
 * counter, the flags and the callback.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public abstract class SwfMovieClipBase : MonoBehaviour
    {
        protected const int PIXEL_PER_UNIT = 100;

        [Serializable]
        public class MotionData
        {
            public string resourceType;
            public Header header;
            public Pattern[] patterns;
            public Motion[] motions;
        }

        [Serializable]
        public class Header
        {
            public string name;
            public int scaling;
            public int minBoundX;
            public int maxBoundX;
            public int minBoundY;
            public int maxBoundY;
            public int maxWidth;
            public int maxHeight;
            public int textureWidth;
            public int textureHeight;
            public int? blendMode;
        }

        [Serializable]
        public class Pattern
        {
            public int tx;
            public int ty;
            public int width;
            public int height;
        }

        [Serializable]
        public class Motion
        {
            public string name;
            public int totalFrames;
            public Frame[] frames;
            public Event[] events;
        }

        [Serializable]
        public class Frame
        {
            public int frame;
            /// <summary>
            /// Index into MotionData.patterns; the canvas clip treats -1 as a blank frame.
            /// </summary>
            public int pattern;
            public int anchorx;
            public int anchory;
        }

        [Serializable]
        public class Cell
        {
            public int pattern;
            public int anchorx;
            public int anchory;
        }

        [Serializable]
        public class Event
        {
            public int frame;
            public string name;
        }

        public bool reverse;

        public float fps = 30;
        protected bool _stop;
        protected bool _loop = true;
        private string _currentLabel = string.Empty;
        public Material material { get; set; }
        protected Texture2D _texture2D;
        protected MotionData _motionData;

        protected Motion _currentMotion;
        protected float _currentFrameCount;
        public string currentLabel
        {
            get { return _currentLabel; }
        }

        protected Action _onEvent;
        private bool _isCalledEvent;

        protected Action _onFinish;

        /// <summary>
        /// callback when current motion finished.
        /// </summary>
        public Action onFinish
        {
            get { return _onFinish; }
        }

        public bool loop { get { return _loop; } }

        public float currentFrameCount { get { return _currentFrameCount; } }

        public abstract void Initialize(Texture2D texture2D, MotionData motionData);

        public virtual void Clear()
        {
            _texture2D = null;
            _motionData = null;
            _currentMotion = null;
            _onEvent = null;
            _onFinish = null;
        }

        protected virtual void Awake()
        {

        }

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {
            if (_motionData == null)
            {
                return;
            }

            if (_currentMotion == null)
            {
                // With no motion chosen yet, the first motion in the data plays from the current
                // counter, which starts at 0.
                _currentMotion = _motionData.motions.First();
            }

            // Frames hold until the next keyframe: with keyframes at 0, 5 and 12 and a counter of
            // 7.4, frame 5 is drawn. A motion needs a keyframe at or before the counter, or Last
            // throws.
            var currentFrame = _currentMotion.frames.Last(frame => frame.frame <= _currentFrameCount);

            Draw(currentFrame);

            // A stopped clip keeps drawing its held frame but neither fires events nor advances.
            if (_stop)
            {
                return;
            }

            EventProcess();

            // At 30 fps and 0.02 seconds per Update, the counter grows by 0.6.
            _currentFrameCount += fps * Time.deltaTime;
            if (_currentFrameCount >= _currentMotion.totalFrames)
            {
                if (_loop)
                {
                    _isCalledEvent = false;
                    // Only whole overshoot frames carry over: with 30 total frames, a counter of
                    // 31.7 restarts at 1 and 30.4 restarts at 0. _onFinish is passed again, so it
                    // fires after every pass.
                    var frameOffset = Mathf.FloorToInt(_currentFrameCount - _currentMotion.totalFrames);
                    GotoAndPlay(_currentMotion.name, true, frameOffset, _onFinish);
                }
                else
                {
                    _stop = true;
                    _isCalledEvent = false;
                    // Clamping to totalFrames keeps the last keyframe drawn on later Updates.
                    _currentFrameCount = _currentMotion.totalFrames;
                }

                if (_onFinish != null)
                {
                    _onFinish();
                }
            }
        }

        protected abstract void Draw(Frame frame);

        protected virtual void GotoAndPlay(string label, bool loop = true, int frameOffset = 0, System.Action callback = null)
        {
            // Throws if no motion has the label; frameOffset becomes the starting counter.
            _currentMotion = _motionData.motions.First(motion => motion.name == label);
            _currentFrameCount = frameOffset;
            _loop = loop;
            _stop = false;
            _isCalledEvent = false;
            _onFinish = callback;
            _currentLabel = label;
        }

        public void SetEvent(System.Action callback)
        {
            _onEvent = callback;
        }

        private void EventProcess()
        {
            if (_onEvent == null)
            {
                return;
            }

            // After an event fires, later Updates skip this check until the flag clears on a
            // restart or a GotoAndPlay, so later event frames in the same pass do not fire.
            if (_isCalledEvent)
            {
                return;
            }

            var events = _currentMotion.events;
            if (events == null)
            {
                return;
            }

            foreach (var _event in events)
            {
                // The counter is truncated, so an event at frame 4 matches while the counter is
                // anywhere from 4 up to just below 5.
                if (_event.frame == (int)_currentFrameCount)
                {
                    _onEvent();
                    _isCalledEvent = true;
                }
            }
        }

        /// <summary>
        /// Play and Stop only toggle the flag, so playback resumes from the same counter.
        /// </summary>
        public void Play()
        {
            _stop = false;
        }

        public void Stop()
        {
            _stop = true;
        }

        public virtual void GotoAndPlay(string label, bool loop = true, Action callback = null)
        {
            GotoAndPlay(label, loop, 0, callback);
        }
    }
}
