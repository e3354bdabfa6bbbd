/*
 * Window that lists the friend sort orders, plus the sorting itself. Each SortType value also
 * serves as an index into sortTypeLabel. OnClickSortType takes the int from the button, passes the
 * matching enum and label to the callback given to Build, and then closes. SortBy returns a sorted
 * copy of the friend list for the chosen order.
 */
using Jalriren.SceneController;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using System.Collections.Generic;
using System.Linq;

namespace Scenes.FriendMenu {
    public class FriendListSortWindow : WindowBase {

        /// <summary>
        /// Values 0 to 4 must stay in step with the five labels in sortTypeLabel.
        /// </summary>
        public enum SortType {
            DEFAULT = 0,
            RANK_DECENDING = 1,
            RANK_ASCENDING = 2,
            LEVEL_DECENDING = 3,
            LEVEL_ASCENDING = 4
        }
        public static readonly string[] sortTypeLabel = new string[] { "プレイ", "ランク高", "ランク低", "レベル高", "レベル低" };
        
        System.Action<SortType, string> _callback;

        public static FriendListSortWindow Build (GameObject prefab, System.Action<SortType, string> onClicked) {
            GameObject g = GameObject.Instantiate (prefab);
            FriendListSortWindow ret = g.GetComponent<FriendListSortWindow>();
            ret.Init(onClicked);
            return ret;
        }

        public void Init(System.Action<SortType, string> callback) {
            _callback = callback;
        }

        public void OnClickSortType(int type) {
            // A type outside 0 to 4 throws here. The callback runs before the close animation
            // starts.
            string text = sortTypeLabel [type];
            _callback ((SortType)type, text);
            AnimationClose ();
        }
    

        public static List<FriendVO> SortBy (SortType sortType, List<FriendVO> vos) {

            // Sorting a copy leaves the caller's list order untouched. A sort type that matches no
            // case returns the copy unsorted.
            List<FriendVO> ret = vos.ToList();

            switch ((SortType)sortType) {
                    case SortType.DEFAULT:
                    // Most recent last_accessed_at comes first; equal times fall back to ascending
                    // player id.
                    ret.Sort ((vo1, vo2) => {
                        PlayerVO player1 = vo1.friend_player_vo;
                        PlayerVO player2 = vo2.friend_player_vo;
                        if (player1.last_accessed_at > player2.last_accessed_at) {
                            return -1;
                        } else if ( player1.last_accessed_at < player2.last_accessed_at) {
                            return 1;
                        }
                        return player1.id - player2.id;
                    });
                    break;
                case SortType.RANK_ASCENDING:
                    ret.Sort ((vo1, vo2) => {
                        PlayerVO player1 = vo1.friend_player_vo;
                        PlayerVO player2 = vo2.friend_player_vo;
                        // Ties on rank go to the lower player id. Example: ranks 10 (id 4), 30 (id
                        // 2) and 10 (id 1) sort as id 1, id 4, id 2.
                        if (player1.rank == player2.rank) {
                            return player1.id - player2.id;
						}
                        return player1.rank - player2.rank;
                    });
                    break;
                case SortType.RANK_DECENDING:
                    ret.Sort ((vo1, vo2) => {
                        PlayerVO player1 = vo1.friend_player_vo;
                        PlayerVO player2 = vo2.friend_player_vo;
                        // Only the rank difference is flipped; ties still go to the lower id. The
                        // same ranks 10 (id 4), 30 (id 2) and 10 (id 1) sort as id 2, id 1, id 4.
                        if (player1.rank == player2.rank) {
                            return player1.id - player2.id;
						}
                        return player2.rank - player1.rank;
                    });
                    break;
                case SortType.LEVEL_ASCENDING:
                    ret.Sort ((vo1, vo2) => {
                        UnitVO unit1 = vo1.friend_unit_vo;
                        UnitVO unit2 = vo2.friend_unit_vo;
                        // Level orders use the support unit's job_level and break ties by the
                        // friend's player id.
                        if (unit1.job_level == unit2.job_level) {
                            return vo1.friend_player_vo.id - vo2.friend_player_vo.id;
                        }
                        return unit1.job_level - unit2.job_level;
                    });
                    break;
                case SortType.LEVEL_DECENDING:
                    ret.Sort ((vo1, vo2) => {
                        UnitVO unit1 = vo1.friend_unit_vo;
                        UnitVO unit2 = vo2.friend_unit_vo;
                        if (unit1.job_level == unit2.job_level) {
                            return vo1.friend_player_vo.id - vo2.friend_player_vo.id;
                        }
                        return unit2.job_level - unit1.job_level;
                    });
                    break;
            }

            return ret;
        }

        protected override void Dispose () {
            base.Dispose ();
            Destroy (this.gameObject);
        }

    }

}
