/*
 * Shows a login bonus as a calendar window. Initialize stores the bonus data, asset map and two
 * callbacks, hides the five week rows, then sets the character chip, the message and the calendar,
 * in that order. Each calendar cell is a bonus prefab instance that reports taps to
 * OnClickItemIcon. That method either opens an equipment or item detail window as a modal, or
 * closes this window and hands a job code to the caller. The kind field sets the calendar length,
 * the cells per row and which chip is shown. Dispose destroys the shared equipment icon texture
 * instance along with the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;
using RSG.Utils;

namespace Jalriren.SceneController
{


    public class LoginBonusWindow : WindowBase
	{
        /// <summary>
        /// Login bonus reward types (LoginBonusItemVO.REWARD_TYPE_*): the six equipment slots, an
        /// item, a character (katagami), a soul core, power and money.
        /// </summary>
        private static class RewardType
        {
            /// <summary>
            /// These aliases only rename the VO constants, so the switch in OnClickItemIcon
            /// compares reward_type against the same values; they must stay distinct or the case
            /// labels will not compile.
            /// </summary>
            public const int UR = LoginBonusItemVO.REWARD_TYPE_WEAPON, SSR = LoginBonusItemVO.REWARD_TYPE_SHIELD, SR = LoginBonusItemVO.REWARD_TYPE_ARMOR;
            public const int R = LoginBonusItemVO.REWARD_TYPE_ARM, C = LoginBonusItemVO.REWARD_TYPE_LOWER_PART, P = LoginBonusItemVO.REWARD_TYPE_ACCESSORY;
            public const int Coin = LoginBonusItemVO.REWARD_TYPE_ITEM, Unit = LoginBonusItemVO.REWARD_TYPE_KATAGAMI, EnhanceMaterial = LoginBonusItemVO.REWARD_TYPE_SOUL;
            public const int Siren = LoginBonusItemVO.REWARD_TYPE_POWER, FigForce = LoginBonusItemVO.REWARD_TYPE_MON;
        }

        /// <summary>
        /// カレンダー親
        /// </summary>
        [SerializeField]
        private GameObject _calendarGO;

        /// <summary>
        /// アイコン詳細(アイテム)のGO
        /// </summary>
        [SerializeField]
        private GameObject _simpleItemDetailWindow;

        /// <summary>
        /// アイコン詳細(装備)のGO
        /// </summary>
        [SerializeField]
        private GameObject _simpleEquipmentDetailWindow;

        /// <summary>
        /// 装備アイコンテクスチャ
        /// </summary>
        [SerializeField]
        private GameObject _equipmentIconTexturesPrefab;

        /// <summary>
        /// ボーナスPrefab
        /// </summary>
        [SerializeField]
        private GameObject _bonusPrefab;

        /// <summary>
        /// ログインボーナス説明文
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _descriptionText;

        /// <summary>
        /// ログボキャラメッセージ
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _messageText;

        /// <summary>
        /// 装備アイコンテクスチャ管理
        /// </summary>
        private EquipmentIconTextures _equipmentIconTextures;

        /// <summary>
        /// 式姫アイコンタップ時 Callback
        /// </summary>
        private Action<int> _onClickShikihimeIcon;

        /// <summary>
        /// 画面終了時コールバック
        /// </summary>
        private Action _callback;

        /// <summary>
        /// ログインボーナスVO
        /// </summary>
        private LoginBonusVO _loginBonusVO;

        /// <summary>
        /// アセットバンドル名→アセットのマップ
        /// </summary>
        private Dictionary<string, UnityEngine.Object> _assetBundleNameToAssetMap;
        
        

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize(LoginBonusVO loginBonusVO, Dictionary<string,UnityEngine.Object> assetBundleNameToAssetMap, Action<int> onClickShikihimeIcon, Action callback)
        {
            // 初期化
            _loginBonusVO = loginBonusVO;
            // SetCharChip looks chips up in this map by path, so it must already hold every chip
            // asset the bonus kind needs.
            _assetBundleNameToAssetMap = assetBundleNameToAssetMap;
            _onClickShikihimeIcon = onClickShikihimeIcon;
            _callback = callback;

            // One icon texture holder is created per window and shared by every equipment detail
            // window opened from it; Dispose destroys it.
            _equipmentIconTextures = Instantiate(_equipmentIconTexturesPrefab).GetComponent<EquipmentIconTextures>();
            _descriptionText.text = _loginBonusVO.bonus_description;

            // Week1 to Week5 are hidden first, so SetCalendar only shows again the rows that
            // receive at least one cell.
            for (int i = 1; i <= 5; i++) {
                this.FindDeep("Week" + i).SetActive(false);
            }

            // カレンダー作成
            SetCharChip();
            SetMessage();
            SetCalendar();
        }

        /// <summary>
        /// カレンダーの設定
        /// </summary>
        private void SetCalendar()
        {
            int count;
            // l is the number of cells per week row: seven by default, five for kind 101.
            int l = 7;

            // マンスリーボーナスの場合
            if (_loginBonusVO.kind == 1) 
            {
                // For kind 1 the cell count is the number of days in the month, not the list
                // length, so bonus_list must hold at least days_of_month entries or indexing it
                // throws.
                count = _loginBonusVO.days_of_month;
            }else
            {
                // 式姫ボーナスの場合
                if (_loginBonusVO.kind == 101)
                {
                    l = 5;
                }
                count = _loginBonusVO.bonus_list.Count();
            }
            for (int i = 0; i < count; i++)
            {
                var bonus = Instantiate(_bonusPrefab).transform;
                bonus.GetComponent<LoginBonusCalendarItem>().Initialize(_loginBonusVO.bonus_list[i], OnClickItemIcon);
                // Every cell receives the same day_count and works out its own stamp from it.
                bonus.GetComponent<LoginBonusCalendarItem>().SetStamps(_loginBonusVO.day_count);
                // Integer division maps a cell index to a row. With seven per row, index 29 gives
                // 29/7+1 = 5, which is Week5; with five per row, index 11 gives 11/5+1 = 3. Five
                // rows of seven hold at most 35 cells.
                var week = this.FindDeep("Week" + (i/l + 1));
                // Passing false keeps the prefab's local layout inside the row instead of
                // preserving its world position.
                bonus.SetParent(week.transform,false);
                if(week.activeSelf == false){
                    week.SetActive(true);
                }
            }
        }

        /// <summary>
        /// キャラチップ設定
        /// </summary>
        private void SetCharChip()
        {
            var unitVOs = Core.App.core.unitVOs;
            var charChipIconGameObject = this.FindDeep("MovieClip");
            GameObject chip;
            if (_loginBonusVO.kind == 1)
            {
                // Kind 1 picks a random party member whose player_unit_flg is false.
                var unit = unitVOs.Where(unitVO => unitVO.in_party && !unitVO.player_unit_flg).RandomAt();
                // The dictionary indexer throws KeyNotFoundException if the chip path is not in
                // the asset map.
                chip = (GameObject) _assetBundleNameToAssetMap[unit.chip_path];
                if (unit.player_unit_flg)
                {
                    var heroineMovieClip = charChipIconGameObject.GetComponent<SwfMovieClip.HeroineMovieClip>();
                    if (heroineMovieClip == null)
                    {
                        heroineMovieClip = charChipIconGameObject.AddComponent<SwfMovieClip.HeroineMovieClip>();
                    }
                    heroineMovieClip.Initialize(chip.GetComponent<SwfMovieClip.MovieClipAsset>());
                    heroineMovieClip.GotoAndPlay("win_f_" + unit.job_code, true);
                }else
                {
                    // The clip component is fetched, or added only if it is missing, so reuse of
                    // the same object never stacks a second component.
                    var shikihimeMovieClip = charChipIconGameObject.GetComponent<SwfMovieClip.ShikihimeMovieClip>();
                    if (shikihimeMovieClip == null)
                    {
                        shikihimeMovieClip = charChipIconGameObject.AddComponent<SwfMovieClip.ShikihimeMovieClip>();
                    }
                    shikihimeMovieClip.Initialize(chip.GetComponent<SwfMovieClip.MovieClipAsset>());
                    shikihimeMovieClip.GotoAndPlay("win_f", true);
                }
            }
            else if (_loginBonusVO.kind == 101 || _loginBonusVO.kind == 102)
            {
                // Kinds 101 and 102 take the chip path from the bonus data itself; any other kind
                // except 1 leaves the chip object untouched.
                chip = (GameObject) _assetBundleNameToAssetMap[_loginBonusVO.char_chip_path];
                var shikihimeMovieClip = charChipIconGameObject.GetComponent<SwfMovieClip.ShikihimeMovieClip>();
                if (shikihimeMovieClip == null)
                {
                    shikihimeMovieClip = charChipIconGameObject.AddComponent<SwfMovieClip.ShikihimeMovieClip>();
                }
                shikihimeMovieClip.Initialize(chip.GetComponent<SwfMovieClip.MovieClipAsset>());
                shikihimeMovieClip.GotoAndPlay("win_f", true);
            }
        }

        /// <summary>
        /// ログインボーナスメッセージの設定
        /// </summary>
        private void SetMessage()
        {
            // A null message keeps whatever text the scene already shows, while an empty string
            // still clears it.
            if (_loginBonusVO.message != null)
            {
                _messageText.text = _loginBonusVO.message;
            }
        }

        /// <summary>
        /// アイテムアイコンタップ時処理
        /// </summary>
        public void OnClickItemIcon(LoginBonusItemVO vo)
        {
            // The reward type decides what a tap shows. Equipment types open an equipment detail
            // with the shared icon textures. Coin and EnhanceMaterial open an item detail. Siren
            // and FigForce open nothing.
            switch (vo.reward_type)
            {
                case RewardType.UR:
                case RewardType.SSR:
                case RewardType.SR:
                case RewardType.R:
                case RewardType.C:
                case RewardType.P:
                    // 装備詳細
                    var obj = Instantiate(_simpleEquipmentDetailWindow).GetComponent<EquipmentDetailWindowBase>();
                    obj.SetData(vo.equipmentVO, _equipmentIconTextures, null);
                    // The detail window opens modally over this window, which stays open
                    // underneath.
                    WindowManager.OpenWithModal(obj);
                    return;
                case RewardType.Coin:
                case RewardType.EnhanceMaterial:
                    // アイテム詳細
                    var obj2 = Instantiate(_simpleItemDetailWindow).GetComponent<ItemDetailWindowBase>();
                    obj2.SetData(vo.itemVO);
                    WindowManager.OpenWithModal(obj2);
                    break;
                case RewardType.Unit:
                    // A job code of 0 makes the tap do nothing. Otherwise this window starts
                    // closing before the caller's handler receives the code, and the end callback
                    // is not run on this path.
                    if (vo.reward_job_code != 0)
                    {
                        AnimationClose();
                        _onClickShikihimeIcon(vo.reward_job_code);
                    }
                    break;
                case RewardType.Siren:
                    break;
                case RewardType.FigForce:
                    break;
            }
        }

        /// <summary>
        /// 閉じるボタンタップ
        /// </summary>
        public void OnClickCloseButton()
        {
            // The end callback is optional and runs immediately after AnimationClose is called.
            AnimationClose();
            if (_callback != null)
            {
                _callback();
            }
        }

        /// <summary>
        /// アニメーション終了時の破棄処理
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            // The null check and reset stop a repeated Dispose, or one that runs before
            // Initialize, from destroying a missing object.
            if (_equipmentIconTextures != null)
            {
                Destroy(_equipmentIconTextures.gameObject);
                _equipmentIconTextures = null;
            }
            // Destroying the window's own GameObject also removes the calendar cells parented
            // under its week rows.
            Destroy(gameObject);
        }
	}
}
