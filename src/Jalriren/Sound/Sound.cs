/*
 * Base for one playable sound that borrows an AudioSource from its player's pool and keeps itself
 * on one of two lists shared with that player: playing or paused. Play, Pause, UnPause and Stop
 * move the sound between states and lists. Subclasses choose the source in FindSourceAndPlay, and
 * PlayOnAudioSource then configures it. Fades run as tweens on fadingVolumeMultiplier, which feeds
 * the volume formula, and the source starts silent until ApplyVolume sets its level.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.Audio;

namespace Jalriren.Sound {
    public abstract class Sound {
        public enum State {
            Stop,
            Pause,
            Playing,
        }

        /// <summary>
        /// Raw state; most reads go through the state property, which checks the source first.
        /// </summary>
        private State _state;
        private readonly SoundData _data;
        private readonly List<AudioSource> _audioSourceList;
        /// <summary>
        /// These lists belong to the player and are shared by every sound it built, which is how
        /// one sound can pause or count the others.
        /// </summary>
        protected readonly List<Sound> _playingSoundList;
        protected readonly List<Sound> _pauseSoundList;
        private AudioSource _source;
        private float _fadingVolumeMultiplier;
        private readonly GoTweenConfig _fadeInTweenConfig;
        private readonly GoTweenConfig _fadeOutTweenConfig;
        private GoTween _fadeInTween;
        private GoTween _fadeOutTween;

        #region c
        /// <summary>
        /// The two tween configs are built once and reused for every fade of this sound.
        /// </summary>
        public Sound(SoundData data, List<AudioSource> audioSourceList, List<Sound> playingSoundList, List<Sound> pauseSoundList) {
            _data = data;
            _audioSourceList = audioSourceList;
            _playingSoundList = playingSoundList;
            _pauseSoundList = pauseSoundList;
            _fadeInTweenConfig = new GoTweenConfig();
            _fadeInTweenConfig.setEaseType(GoEaseType.Linear);
            // TweenさせたいPropertyを加える(parameter)
            _fadeInTweenConfig.floatProp("fadingVolumeMultiplier", 1f);
            // callback
            _fadeInTweenConfig.onBegin(tween => {
                // 先にStopFadeOut()などで停止させたほうがよいのでここに記述
                if (_fadeOutTween != null) {
                    _fadeOutTween.destroy();
                    _fadeOutTween = null;
                }
            });
            // Clearing the field ends Infading, after which the multiplier getter reports 1.
            _fadeInTweenConfig.onComplete(tween => {
                _fadeInTween = null;
                Debug.Log("fade in complete : " + name);
            });
            _fadeOutTweenConfig = new GoTweenConfig();
            _fadeOutTweenConfig.setEaseType(GoEaseType.Linear);
            // TweenさせたいPropertyを加える(parameter)
            _fadeOutTweenConfig.floatProp("fadingVolumeMultiplier", 0);
            // callback
            _fadeOutTweenConfig.onBegin(tween => {
                // 先にStopFadeIn()などで停止させたほうがよいのでここに記述
                if (_fadeInTween != null) {
                    _fadeInTween.destroy();
                    _fadeInTween = null;
                }
            });
            // A finished fade-out ends in Stop, so a fade that runs to completion stops the sound.
            _fadeOutTweenConfig.onComplete(tween => {
                _fadeOutTween = null;
                Stop();
                Debug.Log("fade out complete : " + name);
            });
        }
        #endregion

        #region State
        /// <summary>
        /// Reading state calls UpdateIsPlaying, so a playing sound whose source has finished turns
        /// into Stop and leaves the playing list during the read.
        /// </summary>
        public virtual State state {
            get {
                UpdateIsPlaying();
                return _state;
            }
            set { _state = value; }
        }

        public bool isStop {
            get { return state == State.Stop; }
        }
        public bool isPause {
            get { return state == State.Pause; }
        }
        public bool isPlaying {
            get { return state == State.Playing; }
        }
        #endregion

        protected SoundData data { get { return _data; } }
        protected List<AudioSource> audioSourceList { get { return _audioSourceList; } }
        /// <summary>
        /// Read-only views of the shared lists; changes go through the protected fields.
        /// </summary>
        public ReadOnlyCollection<Sound> playingSoundList { get { return _playingSoundList.AsReadOnly(); } }
        public ReadOnlyCollection<Sound> pauseSoundList { get { return _pauseSoundList.AsReadOnly(); } }
        public string name { get { return data.name; } }
        protected AudioSource source { get { return _source; } set { _source = value; } }
        /// <summary>
        /// Sample position saved by Pause, or -1 when none is held; PlayOnAudioSource resets it.
        /// </summary>
        protected int _pausedSamplePoint = -1;
        public int samplePoint {
            get {
                object b;
                // Paused sounds report the saved sample, playing ones the source's live position,
                // and stopped ones -1.
                switch(state) {
                    case State.Pause : b = _pausedSamplePoint; break;
                    case State.Playing : b = source.timeSamples; break;
                    default : b = -1; break;
                }
                return (int)b;
            }
        }

        #region method
        /// <summary>
        /// Outside a fade, every read resets the multiplier to 1.
        /// </summary>
        public float fadingVolumeMultiplier {
            get {
                if (!Infading && !Outfading) {
                    _fadingVolumeMultiplier = 1f;
                }
                return _fadingVolumeMultiplier;
            }
            set {
                // Writes are clamped to the range 0 to 1.
                _fadingVolumeMultiplier = value;
                if (_fadingVolumeMultiplier < 0) {
                    _fadingVolumeMultiplier = 0;
                } else if (_fadingVolumeMultiplier > 1) {
                    _fadingVolumeMultiplier = 1;
                }
            }
        }
        
        public bool Infading { get { return _fadeInTween != null; } }
        public bool Outfading { get { return _fadeOutTween != null; } }

        /// <summary>
        /// Combined level: for example, master 0.8 and original volume 0.5 with no fade give 0.4.
        /// Subclasses multiply in their channel level.
        /// </summary>
        public virtual float volume { get {
            var volumes = SavableSingleton<Settings>.Instance.volumes;
            if (volumes.isMuteMaster) {
                return 0;
            }
            return volumes.master * data.originalVolume * fadingVolumeMultiplier;
        } }

        /// <summary>
        /// Cancels any fade and restores full level before a source is picked.
        /// </summary>
        public virtual void Play(float fromSec = 0) {
            StopFadingIfPossible();
            fadingVolumeMultiplier = 1f;
            FindSourceAndPlay(fromSec);
        }

        /// <summary>
        /// sourceを探して、fromSecから再生する
        /// </summary>
        /// <param name="fromSec">再生位置(s)</param>
        protected abstract void FindSourceAndPlay(float fromSec = 0);

        protected virtual void PlayOnAudioSource(AudioSource source, float fromSec = 0) {
            // AudioSourceを再生成する頻度を抑えるため、停止するだけにしている
            _pausedSamplePoint = -1;
            source.Stop();

            // コンポーネントのパラメータを設定
            this.source = source;
            // The source starts silent; its level is set later by ApplyVolume.
            this.source.volume = 0;
            this.source.outputAudioMixerGroup = data.audioMixerGroup;
            this.source.clip = data.audioClip;
            this.source.time = fromSec < 0 ? 0 : fromSec;
            this.source.Play();

            // 再生リストへの追加
            _pauseSoundList.RemoveAll(sound => sound == this);
            if (!playingSoundList.Contains(this)) {
                _playingSoundList.Add(this);
            }
            
            state = State.Playing;
        }

        public virtual void Pause() {
            // Only a playing sound can pause; reading state may first turn an idle playing sound
            // into Stop.
            if (state == State.Stop || state == State.Pause) {
                return;
            }

            // Running fades are paused with the sound so they continue from the same point.
            if (_fadeInTween != null) {
                _fadeInTween.pause();
            }
            if (_fadeOutTween != null) {
                _fadeOutTween.pause();
            }

            source.Pause();
            // The position is saved before the source is released, because UnPause needs it to
            // restart.
            _pausedSamplePoint = source.timeSamples;

            // 再生リストから除外
            _playingSoundList.RemoveAll(sound => sound == this);
            if (!pauseSoundList.Contains(this)) {
                _pauseSoundList.Add(this);
            }

            // The source is given back, so another sound may take it while this one is paused.
            source = null;
            state = State.Pause;
        }

        public virtual void UnPause() {
            if (state == State.Stop || state == State.Playing) {
                return;
            }

            if (_fadeInTween != null) {
                _fadeInTween.playForward();
            }
            if (_fadeOutTween != null) {
                _fadeOutTween.playForward();
            }

            // Converts samples to seconds: for example, 88200 samples in a 44100 Hz clip resume at
            // 2 s. Because the state is still Pause here, FindSourceAndPlay picks a new source.
            FindSourceAndPlay(_pausedSamplePoint / (float)data.audioClip.frequency);

            state = State.Playing;
        }

        public virtual void Stop() {
            StopFadingIfPossible();
            fadingVolumeMultiplier = 0;

            if (this.source != null) {
                // コンポーネントのパラメータを初期値に戻す
                this.source.Stop();
                this.source.volume = 0;
                this.source.timeSamples = 0;
                this.source.outputAudioMixerGroup = null;
                this.source.priority = 256;
                this.source.clip = null;
                this.source = null;
            }

            // 再生リストから除外
            _playingSoundList.RemoveAll(sound => sound == this);
            _pauseSoundList.RemoveAll(sound => sound == this);
            state = State.Stop;
        }

        /// <summary>
        /// フェードインしながら開始する
        /// </summary>
        /// <param name="duration">フェードする時間</param>
        /// <param name="fromSec">再生位置(s)</param>
        public virtual void FadeIn(float duration = 2f, float fromSec = 0) {
            // The source is picked first and then any old fade is cleared. With both tweens gone,
            // the multiplier getter reports 1, so the fade always starts from 0.
            FindSourceAndPlay(fromSec);

            StopFadingIfPossible();
            if(fadingVolumeMultiplier == 1) {
                fadingVolumeMultiplier = 0;
            }

            _fadeInTween = Go.to(this, duration, _fadeInTweenConfig);
        }

        /// <summary>
        /// フェードアウトして停止する
        /// </summary>
        /// <param name="duration">フェードする時間</param>
        public virtual void FadeOut(float duration = 2f) {
            // Only a playing sound fades out, and the tween's completion stops it.
            if (state != State.Playing) {
                return;
            }

            StopFadingIfPossible();

            _fadeOutTween = Go.to(this, duration, _fadeOutTweenConfig);
        }

        /// <summary>
        /// フェードを停止する
        /// </summary>
        protected virtual void StopFadingIfPossible() {
            if (_fadeInTween != null) {
                _fadeInTween.destroy();
                _fadeInTween = null;
            }
            if (_fadeOutTween != null) {
                _fadeOutTween.destroy();
                _fadeOutTween = null;
            }
        }

        /// <summary>
        /// Only the playing state is checked: a missing or idle source means playback has ended, so
        /// the sound is stopped.
        /// </summary>
        public virtual void UpdateIsPlaying() {
            switch (_state) {
                case State.Stop :
                case State.Pause:
                    break;
                case State.Playing :
                    if (source == null || !source.isPlaying) {
                        Stop();
                    }
                    break;
            }
        }

        /// <summary>
        /// Pushes the computed volume onto the source while playing; in these classes this is the
        /// only place a source gets a nonzero level.
        /// </summary>
        public virtual void ApplyVolume() {
            switch (state) {
                case State.Stop:
                case State.Pause:
                    break;
                case State.Playing:
                    source.volume = volume;
                    break;
            }
        }
        #endregion
    }
}
