/*
 * Routes load and play requests for three channels (music, effects and jingles), each handled by a
 * player component that is found under this object by name and cached on first use. Every load or
 * play call starts a coroutine. The coroutine waits out any load of the same name already in
 * flight, and pulls the sound's prefab from an asset bundle when the player does not hold it yet.
 * It then hands the SoundData to the player and runs an optional callback with that player. The
 * Stop methods forward straight to the players.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Jalriren.Sound;
using Jalriren.Core.AssetBundle;

namespace Jalriren.Core {
    public class SoundManager : MonoBehaviour {
        private static SoundManager _instance;
        private BGMPlayer _bgmPlayer;
        private SEPlayer _sePlayer;
        private JinglePlayer _jinglePlayer;
        public static SoundManager Instance {
            get {
                // Resolved on first access by searching the App object's hierarchy for
                // "SoundManager", then cached.
                if (_instance == null) {
                    _instance = App.Instance.gameObject.FindDeep("SoundManager").
                        GetComponent<SoundManager>();
                }
                return _instance;
            }
        }
        public BGMPlayer bgmPlayer {
            get {
                if (_bgmPlayer == null) {
                    _bgmPlayer = this.FindDeep("BGM").GetComponent<BGMPlayer>();
                }
                return _bgmPlayer;
            }
        }
        public SEPlayer sePlayer {
            get {
                if (_sePlayer == null) {
                    _sePlayer = this.FindDeep("SE").GetComponent<SEPlayer>();
                }
                return _sePlayer;
            }
        }
        public JinglePlayer jinglePlayer {
            get {
                if (_jinglePlayer == null) {
                    _jinglePlayer = this.FindDeep("Jingle").GetComponent<JinglePlayer>();
                }
                return _jinglePlayer;
            }
        }

        /// <summary>
        /// The callback runs once the data is in the player, whether it was just loaded or was
        /// already there.
        /// </summary>
        public void LoadBGM(string name, Action<SoundPlayer> callback = null) {
            StartCoroutine(LoadCoroutine(name, bgmPlayer, AssetBundlePaths.bgm_path, callback));
        }

        public void LoadSE(string name) {
            StartCoroutine(LoadCoroutine(name, sePlayer, AssetBundlePaths.se_path));
        }

        public void LoadJingle(string name) {
            StartCoroutine(LoadCoroutine(name, jinglePlayer, AssetBundlePaths.jingle_path));
        }

        /// <summary>
        /// ロード完了次第すぐにそのBGMを再生する
        /// </summary>
        /// <param name="name">BGM曲名</param>
        public void PlayBGM(string name) {
            // Playing uses the same load path with Play as the callback, so a sound that is not
            // loaded yet starts as soon as its bundle arrives.
            StartCoroutine(LoadCoroutine(name, bgmPlayer, AssetBundlePaths.bgm_path, soundPlayer => soundPlayer.Play(name)));
        }

        public void PlaySE(string name) {
            StartCoroutine(LoadCoroutine(name, sePlayer, AssetBundlePaths.se_path, soundPlayer => soundPlayer.Play(name)));
        }

        public void PlayJingle(string name) {
            StartCoroutine(LoadCoroutine(name, jinglePlayer, AssetBundlePaths.jingle_path, soundPlayer => soundPlayer.Play(name)));
        }

        private IEnumerator LoadCoroutine(string name, SoundPlayer soundPlayer, string assetBundlePath, Action<SoundPlayer> callback = null) {
            // 読み込み中の場合は待つ
            while (soundPlayer.IsLoading(name)) {
                yield return null;
            }

            // 読み込みが完了していない場合は読み込んでから再生
            if (!soundPlayer.IsLoaded(name)) {
                // Marking the name as loading before the first yield is what makes later calls
                // wait instead of starting a second load.
                soundPlayer.AddLoading(name);
                Debug.logger.LogWarning("Warning", "not loaded : " + name);
                AssetBundleLoadAssetOperation operation = null;
                // Bundle entries are keyed by folder path plus sound name.
                var assetBundleVO = AssetBundleManager.AssetBundleVOs[assetBundlePath + name];
                operation = AssetBundleManager.LoadAssetAsync(assetBundleVO);
                yield return StartCoroutine(operation);
                var bgm = operation.GetAsset<GameObject>().GetComponent<SoundData>();
                // Effect and jingle bundles are released once their data is taken, while music
                // bundles stay loaded.
                if (assetBundlePath != AssetBundlePaths.bgm_path) {
                    AssetBundleManager.UnloadAssetBundle(assetBundlePath + name);
                }
                soundPlayer.AddSoundData(bgm);
                soundPlayer.RemoveLoading(name);
            } else {
                Debug.logger.LogWarning("Warning", "has been loaded : " + name);
            }

            if (callback != null) {
                callback(soundPlayer);
            }
        }

        public void StopBGM(string name) {
            bgmPlayer.Stop(name);
        }

        public void StopBGM() {
            bgmPlayer.StopAll();
        }

        public void StopSE(string name) {
            sePlayer.Stop(name);
        }

        public void StopSE() {
            sePlayer.StopAll();
        }

        public void StopJingle(string name) {
            jinglePlayer.Stop(name);
        }

        public void StopJingle() {
            jinglePlayer.StopAll();
        }

        public void Stop() {
            bgmPlayer.StopAll();
            sePlayer.StopAll();
            jinglePlayer.StopAll();
        }
    }
}
