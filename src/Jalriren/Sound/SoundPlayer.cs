/*
 * Plays named audio clips through a fixed pool of AudioSource components that Awake adds to this
 * object, and concrete players build each Sound object in BuildSoundInstance. Clips are registered
 * under their clip name with AddSoundData. Every lookup by name goes through IsLoaded, which also
 * drops entries whose data or clip is gone. Play and FadeIn build a new Sound on each call, while
 * pause, resume, stop and fade act on sounds found in the playing and pause lists. Each
 * FixedUpdate refreshes playing state, applies volumes, then rewinds looping sources that have
 * passed their loop end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.Sound
{
    public abstract class SoundPlayer : MonoBehaviour
    {
        /// <summary>
        /// Holds the polyphony AudioSources created in Awake; the whole list is handed to
        /// BuildSoundInstance on every play.
        /// </summary>
        protected List<AudioSource> _audioSourceList = new List<AudioSource>();

        protected Dictionary<string, SoundData> _nameToSoundData = new Dictionary<string, SoundData>();

        /// <summary>
        /// Neither this list nor the pause list is filled in this class; name lookups take the
        /// first sound whose name matches.
        /// </summary>
        protected List<Sound> _playingSoundList = new List<Sound>();

        protected List<Sound> _pauseSoundList = new List<Sound>();

        /// <summary>
        /// Kept apart from the loaded dictionary; a name added twice stays listed until removed
        /// twice, since List.Remove drops one entry at a time.
        /// </summary>
        protected List<string> _isLoadingList = new List<string>();

        protected abstract Sound BuildSoundInstance(SoundData data, List<AudioSource> audioSourceList);

        #region override for Unity

        /// <summary>
        /// Sets how many AudioSources Awake creates; it is read only there, so the override has to
        /// be in place before Awake runs.
        /// </summary>
        protected virtual uint polyphony
        {
            get
            {
                return 2;
            }
        }

        protected virtual void Awake()
        {
            // initialize audio source list
            for (var i = 0; i < polyphony; ++i)
            {
                var source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                _audioSourceList.Add(source);
            }
        }

        /// <summary>
        /// Checks and stores by data.audioClip.name, the name Play and the sources' clips use, so
        /// an object named otherwise (an instantiated prefab) is found and added once.
        /// </summary>
        public virtual void AddSoundData(SoundData data)
        {
            if (!IsLoaded(data.audioClip.name))
            {
                _nameToSoundData.Add(data.audioClip.name, data);
            }
        }

        public void AddLoading(string name)
        {
            _isLoadingList.Add(name);
        }

        public void RemoveLoading(string name)
        {
            _isLoadingList.Remove(name);
        }

        public virtual bool IsLoading(string name)
        {
            if (_isLoadingList.Contains(name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only for a key whose data has a non-null clip; a missing key, null data or
        /// a null or destroyed clip returns false and removes the key, so a stale entry is cleared
        /// on its next lookup.
        /// </summary>
        public virtual bool IsLoaded(string name)
        {
            SoundData data = null;
            _nameToSoundData.TryGetValue(name, out data);

            if (data != null)
            {
                var clip = data.audioClip;
                if (clip != null)
                {
                    return true;
                }
                else
                {
                    _nameToSoundData.Remove(name);
                    return false;
                }
            }
            else
            {
                _nameToSoundData.Remove(name);
                return false;
            }
        }

        public virtual bool IsPlaying(string name)
        {
            return _playingSoundList.Any(sound => sound.name == name);
        }

        public virtual bool IsPause(string name)
        {
            return _pauseSoundList.Any(sound => sound.name == name);
        }

        public virtual Sound Play(string name)
        {
            return InternalPlay(name);
        }

        public virtual Sound FadeIn(string name, float fadeDuration = 2f)
        {
            return InternalPlay(name, fadeDuration);
        }

        public virtual Sound FadeOut(string a_name, float fadeDuration = 2f)
        {
            var target = _playingSoundList.FirstOrDefault(s => s.name == a_name);
            if (target != null)
            {
                target.FadeOut(fadeDuration);
            }
            return target;
        }

        public virtual void FadeOutAll(float fadeDuration = 2f)
        {
            _playingSoundList.ForEach(sound =>
            {
                sound.FadeOut(fadeDuration);
            });
        }

        /// <summary>
        /// don't call this function outside.
        /// use Play or FadeIn
        /// </summary>
        protected virtual Sound InternalPlay(string name, float fadeDuration = 0f)
        {
            if (!IsLoaded(name))
            {
                Debug.logger.LogWarning("Warning", "not loaded : " + name);
                return null;
            }
            var data = _nameToSoundData[name];
            // Each call builds a new Sound, so playing one name twice yields two sounds; a fade of
            // zero or less plays at once, and any larger value fades in over that many seconds.
            var sound = BuildSoundInstance(data, _audioSourceList);
            if (fadeDuration <= 0)
            {
                sound.Play();
            }
            else
            {
                sound.FadeIn(fadeDuration);
            }

            return sound;
        }

        public virtual void Stop(string name)
        {
            if (!IsLoaded(name))
            {
                return;
            }
            // Playing sounds are searched before paused ones, so when both lists hold the name,
            // only the playing one is stopped.
            var sound = _playingSoundList.FirstOrDefault(_sound => _sound.name == name);
            if (sound == null)
            {
                sound = _pauseSoundList.FirstOrDefault(_sound => _sound.name == name);
            }
            if (sound != null)
            {
                sound.Stop();
            }
        }

        public void UnPause(string name)
        {
            if (!IsLoaded(name))
            {
                return;
            }
            var sound = _pauseSoundList.FirstOrDefault(_sound => _sound.name == name);
            if (sound != null)
            {
                sound.UnPause();
            }
        }

        public void Pause(string name)
        {
            if (!IsLoaded(name))
            {
                return;
            }
            var sound = _playingSoundList.FirstOrDefault(_sound => _sound.name == name);
            if (sound != null)
            {
                sound.Pause();
            }
        }

        public virtual void UnPauseAll()
        {
            // UnPause moves the sound to the playing list, so the loop runs over a copy.
            _pauseSoundList.ToList().ForEach(sound =>
            {
                sound.UnPause();
            });
        }

        public virtual void PauseAll()
        {
            // Pause moves the sound to the pause list, so the loop runs over a copy.
            _playingSoundList.ToList().ForEach(sound =>
            {
                sound.Pause();
            });
        }

        public virtual void StopAll()
        {
            // Each loop ends only when Stop takes that sound out of its list; the head is re-read
            // on every pass because the list shrinks as sounds stop.
            while (_playingSoundList.Count > 0)
            {
                var sound = _playingSoundList.First();
                sound.Stop();
            }
            while (_pauseSoundList.Count > 0)
            {
                var sound = _pauseSoundList.First();
                sound.Stop();
            }
        }

        protected virtual void FixedUpdate()
        {
            // Iterates a copy so the list can change during UpdateIsPlaying; volumes and loop
            // points are handled after that, on every fixed step.
            foreach (var sound in _playingSoundList.ToList())
            {
                sound.UpdateIsPlaying();
            }
            ApplyVolumes();
            LoopSoundIfPossible();
        }

        protected virtual void ApplyVolumes()
        {
            foreach (var sound in _playingSoundList)
            {
                sound.ApplyVolume();
            }
        }

        private void LoopSoundIfPossible()
        {
            foreach (var source in _audioSourceList.Where(source => source.isPlaying))
            {
                // The clip name of every playing source must be registered, or this lookup throws.
                var data = _nameToSoundData[source.clip.name];
                if (!data.loop)
                {
                    continue;
                }
                // Once playback passes the loop end, it jumps back by the overshoot: with start
                // 1000, end 50000 and position 50300, the offset is 300 and the new position is
                // 1300.
                var offset = source.timeSamples - data.loopEndSamplePoint;
                if (offset > 0)
                {
                    source.timeSamples = data.loopStartSamplePoint + offset;
                }
            }
        }
        #endregion
    }
}
