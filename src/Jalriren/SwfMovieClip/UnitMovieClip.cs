/*
 * Wraps one sprite-animation player component and gives callers a single place to set it up, play
 * it, sort it and free it. Initialize parses JSON motion data from a TextAsset. It then adds a
 * world-space or a canvas player to this GameObject, depending on whether a parent Canvas exists.
 * Most playback calls are passed on behind null checks, and GotoAndPlay also waits for the ready
 * flag. The walking direction is read from and written to the current label name together with the
 * player's horizontal reverse flag.
 */
using System;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    /// <summary>
    /// General-purpose sprite animation controller
    /// </summary>
    public class UnitMovieClip : MonoBehaviour
    {
        /// <summary>
        /// 移動方向 ラベルと連動して移動方向を変えるための仕組み
        /// </summary>
        public enum WalkDirection
        {
            /// <summary>
            /// Front/Back comes from the label ("_f" or not), while Left/Right stands for reverse
            /// being false/true.
            /// </summary>
            None = 0,
            FrontLeft = 1,
            FrontRight = 2,
            BackLeft = 3,
            BackRight = 4
        }

        /// <summary>
        /// 歩く方向
        /// nameの情報からもらってくる
        /// </summary>
        /// <value>The walk direction.</value>
        public virtual WalkDirection walkDirection
        {
            get
            {
                // Any label without "walk" counts as not walking. A walk label without "_f" counts
                // as Back, so "walk_f" with reverse true gives FrontRight and "walk_b" with
                // reverse false gives BackLeft.
                if (string.IsNullOrEmpty(currentLabel) || !currentLabel.Contains("walk"))
                    return WalkDirection.None;

                if (currentLabel.Contains("_f"))
                {
                    if (!reverse)
                        return WalkDirection.FrontLeft;
                    return WalkDirection.FrontRight;
                }

                if (!reverse)
                    return WalkDirection.BackLeft;
                return WalkDirection.BackRight;
            }

            set
            {
                // Assignment only acts while a walk label is already playing and the direction
                // really changes. Otherwise nothing happens, so setting the same value never
                // restarts the animation.
                if (string.IsNullOrEmpty(currentLabel) || walkDirection == value || !currentLabel.Contains("walk"))
                    return;
                // None matches neither case, so the label stays plain "walk" and reverse is left
                // as it was.
                string label = "walk";
                switch(value){
                case WalkDirection.FrontLeft:
                case WalkDirection.FrontRight:
                    label += "_f";
                    break;
                case WalkDirection.BackLeft:
                case WalkDirection.BackRight:
                    label += "_b";
                    break;
                }
                // Restarts with the player's current loop setting and finish callback so they
                // survive the direction change. For example, going from FrontLeft to FrontRight
                // replays "walk_f" and then only flips reverse.
                _swfMovieClip.GotoAndPlay(label, _swfMovieClip.loop, _swfMovieClip.onFinish);

                switch(value){
                case WalkDirection.FrontLeft:
                case WalkDirection.BackLeft:
                    reverse = false;
                    break;
                case WalkDirection.FrontRight:
                case WalkDirection.BackRight:
                    reverse = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Created in Initialize and cleared in OnDestroy, so it is null both before setup and
        /// after Dispose.
        /// </summary>
        protected SwfMovieClipBase _swfMovieClip;
        protected bool _isReady;

        public Material material{ get; set; }
        public string currentLabel
        {
            get
            { 
                return _swfMovieClip.currentLabel;
            }
        }

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// とびちらせたくないので、初期化をわける
        /// </summary>
        public void Initialize( MovieClipAsset asset )
        {
            Initialize( asset.texture, asset.motion );
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="motionAsset">Motion asset.</param>
        private void Initialize( Texture2D texture2D, TextAsset textAsset )
        {
            // JsonUtility fills the serializable MotionData fields from the asset text.
            var md = JsonUtility.FromJson<SwfMovieClipBase.MotionData>( textAsset.text );

            Initialize( texture2D, md );
        }

        private void Initialize( Texture2D texture2D, SwfMovieClipBase.MotionData motionData )
        {
            // A parent Canvas means UI rendering, so the canvas variant is added; with no Canvas
            // above, the mesh-based world variant is used.
            var canvas = GetComponentInParent<Canvas>();
            if ( canvas == null )
            {
                _swfMovieClip = gameObject.AddComponent<WorldSwfMovieClip>();
            }
            else
            {
                _swfMovieClip = gameObject.AddComponent<CanvasSwfMovieClip>();
            }
            _swfMovieClip.Initialize( texture2D, motionData );

            // Exposes the material the player built, so it is only valid after this point.
            material = _swfMovieClip.material;

            // The ready flag is set only here, after the player is fully initialized, and nothing
            // in this class clears it again.
            _isReady = true;
        }

        /// <summary>
        /// リソースの解放
        /// </summary>
        public void Dispose()
        {
            // Runs the same cleanup Unity would run on destruction, without destroying the
            // GameObject.
            OnDestroy();
        }

        /// <summary>
        /// ソート順を上げる
        /// クオータービューの場合は奥の対象物から先に書くようにする
        /// </summary>
        /// <param name="order">Order.</param>
        public void SetSortingOrder( int order )
        {
            // The player was added to this same GameObject. If there is no Renderer on it, the
            // order is silently not applied.
            Renderer renderer = _swfMovieClip.GetComponent<Renderer>();
            if ( renderer != null )
                renderer.sortingOrder = order;
        }

        /// <summary>
        /// 初期状態 _swfMovieClipがインスタンスかされているかわからないので
        /// awakeに処理が使えない
        /// </summary>
        protected virtual void Start()
        {
        }

        /// <summary>
        /// 毎フレームごとに処理される
        /// </summary>
        protected virtual void Update()
        {
        }

        /// <summary>
        /// リソースを破棄する
        /// 破棄することでしか再生不能になる
        /// </summary>
        public virtual void Clear()
        {
            if ( _swfMovieClip != null )
            {
                _swfMovieClip.Clear();
            }
        }

        /// <summary>
        /// 完成しているかどうか
        /// </summary>
        /// <returns><c>true</c>, if ready check was ised, <c>false</c> otherwise.</returns>
        public virtual bool IsReadyCheck()
        {
            return _isReady;
        }

        /// <summary>
        /// The destructor
        /// </summary>
        private void OnDestroy()
        {
            // Clears the player's resources first, then drops both references so the guarded
            // methods below become no-ops.
            Clear();
            material = null;
            _swfMovieClip = null;
        }

        /// <summary>
        /// 再生するラベルを変えて再生する
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="loop">If set to <c>true</c> loop.</param>
        /// <param name="callback">Callback.</param>
        public virtual void GotoAndPlay( string label, bool loop = true, Action callback = null )
        {
            // Unlike Play and Stop, this also needs Initialize to have finished.
            if ( _swfMovieClip != null && _isReady )
            {
                _swfMovieClip.GotoAndPlay( label, loop, callback );
            }
        }

        /// <summary>
        /// 再生を開始する
        /// </summary>
        public virtual void Play()
        {
            if ( _swfMovieClip != null )
                _swfMovieClip.Play();
        }

        /// <summary>
        /// 再生を止める
        /// </summary>
        public virtual void Stop()
        {
            if ( _swfMovieClip != null )
                _swfMovieClip.Stop();
        }

        /// <summary>
        /// 画像の送りを逆転させる
        /// </summary>
        public virtual bool reverse
        {
            get
            {
                // Before Initialize, reverse reads as false and writes are ignored.
                if ( _swfMovieClip == null )
                    return false;
                return _swfMovieClip.reverse;
            }
            set
            {
                if ( _swfMovieClip == null )
                    return;
                _swfMovieClip.reverse = value;
            }
        }
    }
}
