/*
 * Shows an enemy by instantiating a prefab under this object and driving the Animator on its Base
 * child, rather than drawing frames from motion data. Initialize picks the boss or regular chip
 * path and takes the prefab from BattleAssets, or loads it asynchronously if BattleAssets does not
 * have it. Only once the prefab is there does it set materials, wire the EventRegister callback,
 * start the looping astay_f motion and mark the clip ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Jalriren.Battle;
using Jalriren.Core.AssetBundle;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class EnemyMovieClip : UnitMovieClip
    {
        public enum Type
        {
            Boss = 1,
            NotBoss = 2,
        };

        public enum MotionLabel
        {
            astay_f = 1,
            attack_f = 2,
            magic_f = 3,
        }

        private Type _type;
        private GameObject _bossGO;
        private Animator _animator;
        private Action _callback;

        public void Initialize(string code, EnemyMovieClip.Type a_type)
        {
            // _type is set before GetChipPath is called, because GetChipPath switches on the field
            // rather than on its argument.
            _isReady = false;
            _type = a_type;
            InitPrefab(GetChipPath(code, a_type));
        }

        /// <summary>
        /// get chip path
        /// </summary>
        /// <param name="code">enemy code</param>
        /// <param name="a_type"></param>
        /// <returns></returns>
        private string GetChipPath(string code, EnemyMovieClip.Type a_type)
        {
            switch (_type)
            {
                case Type.NotBoss:
                    {
                        return AssetBundlePaths.enemy_chip_path + code;
                    }
                case Type.Boss:
                    {
                        return AssetBundlePaths.boss_chip_path + code;
                    }
                default:
                    {
                        throw new Exception("invalid EnemyType");
                    }
            }
        }

        public void InitPrefab(string chipPath)
        {
            // When BattleAssets lacks the prefab, it is loaded through AssetBundleManager and
            // setup finishes in the load callback, so _isReady stays false until then.
            var prefab = BattleAssets.Instance.GetAsset<GameObject>(chipPath);
            if (prefab != null)
            {
                LoadPrefabOfBoss(prefab);
            }
            else
            {
                Debug.Log("EnemyMovieClip.InitPrefab not found prefab:"+ chipPath);
                AssetBundleManager.Instance.LoadAssetAsync(chipPath, (UnityEngine.Object asset) =>
                {
                    LoadPrefabOfBoss(asset as GameObject);

                }, true);
            }
        }

        private void LoadPrefabOfBoss(GameObject a_prefab)
        {
            _bossGO = UnityEngine.Object.Instantiate(a_prefab);
            _bossGO.transform.SetParent(this.transform, false);
            
            //SpriteRendererとSpriteの色を変えられるマテリアルを使用する
            var shaderName = "Sprites/ZTestOff";

            var shader = UnityEngine.Shader.Find(shaderName);
            if (shader == null)
            {
                throw new Exception("[EnemyMovieClip] shader == null");
            }
            // One material is shared by every SpriteRenderer under Base, inactive ones included,
            // so a change to its properties reaches the whole body.
            this.material = new UnityEngine.Material(shader);

            var srs = _bossGO.FindDeep("Base").GetComponentsInChildren<SpriteRenderer>(true);
            foreach (var sr in srs)
            {
                sr.sortingLayerName = "Enemy";
                sr.material = material;
            }

            //影
            var shadow = _bossGO.FindDeep("Shadow");
            if (shadow != null)
            {
                var sr = shadow.GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "Enemy";
                // The shadow gets its own material, so its half-transparent color leaves the
                // body's shared material untouched.
                sr.material = new UnityEngine.Material(UnityEngine.Shader.Find(shaderName));
                sr.material.SetColor("_Color", new Color(1, 1, 1, 0.5f));
            }

            var ev = _bossGO.FindDeep("Base").GetComponent<EventRegister>();
            if (ev != null)
            {
                // The event name is ignored; each event from Base runs whatever callback the
                // latest GotoAndPlay stored.
                ev.callback = (eventName) =>
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                };
            }
            GotoAndPlay(MotionLabel.astay_f.ToString(), loop: true);
            _isReady = true;
        }

        private void OnDestroy()
        {
            _bossGO = null;
            _animator = null;
            _callback = null;
        }

        /// <summary>
        /// Built once from the MotionLabel names and shared by all enemy clips.
        /// </summary>
        private static List<string> _motionList;
        public override void GotoAndPlay(string label, bool loop = true, Action callback = null)
        {
            if (_motionList == null)
            {
                _motionList = Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();
            }
            if (!_motionList.Contains(label))
            {
                throw new Exception("invalid enemy label.");
            }

            // Needs _bossGO, so this must not run before the prefab is instantiated; each call
            // restarts the motion from time 0 on layer 0.
            _animator = _bossGO.transform.Find("Base").GetComponent<Animator>();
            if (_animator != null)
            {
                _animator.Play(label, 0, 0);
            }

            // Replaces any earlier callback, which then no longer runs.
            _callback = callback;
        }
    }

}
