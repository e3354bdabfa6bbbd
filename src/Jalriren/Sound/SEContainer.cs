/*
 * Lets a scene object play effects from its own serialized list, registering each one with the
 * effect player under its clip's name before playing it.
 */
using System.Linq;
using UnityEngine;

#pragma warning disable 414

namespace Jalriren.Sound {
    public class SEContainer : MonoBehaviour {
        [SerializeField] SEData[] seDatum;

        public void PlaySE() {
            // With no argument, the first listed entry plays.
            var seData = seDatum.FirstOrDefault();
            PlaySE(seData);
        }

        public void PlaySEByName(string name) {
            var seData = seDatum.FirstOrDefault(data => data.audioClip.name == name);
            PlaySE(seData);
        }

        void PlaySE(SEData seData) {
            if (seData != null) {
                var sePlayer = Core.SoundManager.Instance.sePlayer;
                if(!sePlayer.IsLoaded(seData.audioClip.name)) {
                    sePlayer.AddSoundData(seData);
                }
                sePlayer.Play(seData.audioClip.name);
            } else {
                Debug.logger.LogError("Error", "not exist SE : " + name);
            }
        }
    }
}
