/*
 * Queues incoming stamps and, one per frame, turns each into a popup that alternates between left
 * and right sides and a row in the history log. The own-player or other-player prefab is chosen by
 * matching the sender against the battle's parties. AddStampData only records the stamp and the
 * clock time. Update drains the queue head, resolves the sender's name and builds both visuals,
 * then tells popups beyond the limit to leave and destroys those that report they have ended. The
 * log panel is slid in and out by a toggle, and a moving flag blocks a second slide until the
 * first completes.
 */
using Jalriren.Battle.UI;
using Jalriren.Core;
using Jalriren.UI.Com;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class StampTimeLine : MonoBehaviour
    {
        /// <summary>
        /// Queued stamp. AddStampData leaves sName empty; Update fills it from the battle's party
        /// list just before building the visuals.
        /// </summary>
        private struct StampData
        {
            public int iStampIndex;
            public int iPlayerID;
            public string sName;
            public bool bInBattle;
            public string sTime;
        }
        
        /// <summary>
        /// Most popups kept under the newcome parent before the extra ones are told to leave; e.g.
        /// 23 children means the first 3 get SetOut.
        /// </summary>
        private const  int      NEW_COME_STAMP_LIMIT = 20;
        
        [SerializeField]
        private RaidStampAsset stampAsset;          // スタンプアセット

        [SerializeField]
        private GameObject      newcomeStamp;       // 新着スタンプ
        [SerializeField]
        private GameObject      logStamp;           // ログスタンプ

        [SerializeField]
        private GameObject      logContents;        // ログのコンテンツ

        [SerializeField]
        private LogStamp        mineLogStamp;               // 自分
        [SerializeField]
        private LogStamp        othersLogStamp;             // 他人

        [SerializeField]
        private NewcomeStamp    othersNewcomeStamp_Left;    // ほかの人用/左側
        [SerializeField]
        private NewcomeStamp    othersNewcomeStamp_Right;   // ほかの人用/右側

        [SerializeField]
        private NewcomeStamp    mineNewcomeStamp_Left;      // 自分用/左側
        [SerializeField]
        private NewcomeStamp    mineNewcomeStamp_Right;     // 自分用/右側

        /// <summary>
        /// FIFO queue filled by AddStampData and consumed one entry per frame in Update, so a burst
        /// of stamps appears over consecutive frames.
        /// </summary>
        private List<StampData> lStampStack = new List<StampData>();

        private bool    bIsLogShow;         // ログ表示されているか
        /// <summary>
        /// Starts false, so the first popup goes right; it is flipped after every popup so sides
        /// alternate.
        /// </summary>
        private bool    bLeftSideNewcome;   // 新着を左にだすか右にだすか

        /// <summary>
        /// True while a slide tween runs; both slide methods return early while it is set, and only
        /// the tween's completion handler clears it.
        /// </summary>
        private bool    isLogMoving;

        void Update()
        {
            if(0 < lStampStack.Count)
            {
                // StampData is a struct, so this is a local copy; the name set on it below is
                // passed on to the visuals, and the queued entry is removed afterwards.
                StampData data = lStampStack[0];

                bool bYou = false;
                // If no party has the sender's id, sName stays null and bYou stays false, so the
                // stamp uses the other-player prefabs.
                foreach (var item in App.core.currentBattleVO.battle_partyVOs)
                {
                    if (item.player_id == data.iPlayerID)
                    {
                        data.sName = item.player_name;
                        if (item.player_id == BattlePartyVO.FindMyParty().player_id)
                        {
                            bYou = true;
                        }
                        break;
                    }
                }

                // 新着スタンプの設定
                SettingNewcomeStamp(data, bYou);

                // ログスタンプの設定
                SettingLogStamp(data, bYou);

                // Removed only after both visuals are built, so each frame handles at most one
                // stamp.
                lStampStack.RemoveAt(0);
            }

            // Children at the lowest sibling indices are told to leave; with 25 children, indices
            // 0 to 4 get SetOut. This check runs every frame, so SetOut is called again while they
            // remain over the limit.
            if (this.newcomeStamp.transform.childCount > NEW_COME_STAMP_LIMIT)
            {
                var num = this.newcomeStamp.transform.childCount - NEW_COME_STAMP_LIMIT;
                for (var i = 0 ; i < num ; i++)
                {
                    var ncs = this.newcomeStamp.transform.GetChild(i).GetComponent<NewcomeStamp>();
                    if (ncs != null)
                    {
                        ncs.SetOut();
                    }
                }
            }

            // Ended popups are collected first and destroyed after the scan. Unity defers Destroy
            // to the end of the frame, so the child indices stay stable during the loop.
            var deleteList = new List<GameObject>();
            for (int i = 0; i < this.newcomeStamp.transform.childCount; i++)
            {
                var ncs = this.newcomeStamp.transform.GetChild(i).GetComponent<NewcomeStamp>();
                if (ncs != null && ncs.IsEnd())
                {
                    deleteList.Add(ncs.gameObject);
                }
            }

            foreach (var deleteObj in deleteList)
            {
                UnityEngine.Object.Destroy(deleteObj);
            }
        }

        /// <summary>
        /// The time is taken when this is called, as zero-padded 24-hour HH:mm; e.g. 9:05 becomes
        /// "09:05".
        /// </summary>
        public void AddStampData(int stampIndex, int iPlayerID, bool in_battle)
        {
            StampData data = new StampData();

            data.iStampIndex = stampIndex;
            data.iPlayerID   = iPlayerID;
            data.bInBattle   = in_battle;
            data.sTime       = string.Empty + System.DateTime.Now.Hour.ToString("D2") + ":" + System.DateTime.Now.Minute.ToString("D2");

            this.lStampStack.Add(data);
        }

        /// <summary>
        /// 新着スタンプの設定
        /// </summary>
        private void SettingNewcomeStamp(StampData data, bool mine)
        {
            NewcomeStamp ns = null;

            // Four prefabs cover side times owner, so the side flag and the own-player result
            // together pick one.
            if (this.bLeftSideNewcome)
            {
                // 左

                if (mine)
                {
                    // 自分の
                    ns = Instantiate<NewcomeStamp>(this.mineNewcomeStamp_Left);
                }
                else
                {
                    // ほかの人
                    ns = Instantiate<NewcomeStamp>(this.othersNewcomeStamp_Left);
                }
            }
            else
            {
                // 右

                if (mine)
                {
                    // 自分の
                    ns = Instantiate<NewcomeStamp>(this.mineNewcomeStamp_Right);
                }
                else
                {
                    // ほかの人
                    ns = Instantiate<NewcomeStamp>(this.othersNewcomeStamp_Right);
                }
            }


            // The prefab needs direct children named Stamp and InBattle, or FindChild returns null
            // and the next call throws. The sprite and badge are set here, and the same values are
            // also passed to Setting.
            var image = ns.transform.FindChild("Stamp").GetComponent<Image>();
            image.sprite = stampAsset.GetStampSprite(data.iStampIndex);

            var battle = ns.transform.FindChild("InBattle").gameObject;
            battle.SetActive(data.bInBattle);

            // Setting gets the popup parent and the current side; the flag is flipped only
            // afterwards, so the next popup takes the opposite side.
            ns.Setting(this.newcomeStamp.transform, this.stampAsset.GetStampSprite(data.iStampIndex), data.bInBattle, this.bLeftSideNewcome);
            this.bLeftSideNewcome = !this.bLeftSideNewcome;
        }

        /// <summary>
        /// ログスタンプの設定
        /// </summary>
        private void SettingLogStamp(StampData data, bool mine)
        {
            // ログに追加して設定
            LogStamp log = null;
            if (mine)
            {
                log = Instantiate<LogStamp>(this.mineLogStamp);
            }
            else
            {
                log = Instantiate<LogStamp>(this.othersLogStamp);
            }
            log.Setting(this.stampAsset.GetStampSprite(data.iStampIndex), data.sName, data.sTime, data.bInBattle);
            // Passing false keeps the prefab's local layout under the log content instead of
            // preserving its world position.
            log.transform.SetParent(this.logContents.transform, false);
        }

        /// <summary>
        /// 履歴オープンしようとした
        /// </summary>
        public void OnLogOpenButtonClick()
        {
            // Toggles by the shown flag; during a slide the flag has not changed yet, and the
            // target method's moving guard drops the click.
            if(this.bIsLogShow)
            {
                this.SlideOut_Log();
            }
            else
            {
                this.SlideIn_Log();
            }
        }

        /// <summary>
        /// Tweens the log panel toward (0, 740) over 0.1 seconds. bIsLogShow turns false only when
        /// the tween completes.
        /// </summary>
        public void SlideOut_Log()
        {
            if (!this.bIsLogShow || this.isLogMoving)
            {
                // 現在表示されていないか、動作中は処理しない
                return;
            }

            isLogMoving = true;

            this.logStamp.transform.localPositionTo(0.1f, new Vector3(0, 740), true).setOnCompleteHandler(c =>
            {
                // ログの表示状態を切り替え
                this.bIsLogShow = false;
                isLogMoving = false;
            });
        }

        /// <summary>
        /// Mirror of SlideOut_Log with the (0, -740) target; bIsLogShow turns true only when the
        /// tween completes.
        /// </summary>
        private void SlideIn_Log()
        {
            if (this.bIsLogShow || this.isLogMoving)
            {
                // 現在表示されているか、動作中は処理しない
                return;
            }

            isLogMoving = true;

            this.logStamp.transform.localPositionTo(0.1f, new Vector3(0, -740), true).setOnCompleteHandler(c =>
            {
                // ログの表示状態を切り替え
                this.bIsLogShow = true;
                isLogMoving = false;
            });
        }
    }
}
