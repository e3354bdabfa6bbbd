/*
 * Holds a gacha draw's result: ids, kind, receipt state, item count, new-summon marker, drawn
 * items, received units and unit stories keyed by int, with every collection starting empty.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class GachaResultVO
    {
        public const int GACHA_RESULT_TYPE_NOT_RECEIVED    = 0; // 未受取り
        public const int GACHA_RESULT_TYPE_RECEIVE_UNIT    = 1; // すでにユニットを受け取っている
        public const int GACHA_RESULT_TYPE_RECEIVE_ITEM    = 2; // ユニット受取済み

        public int id;
        public int kind;
        public int result_type;
        public int receive_item_count;
        public int is_summon_new;
        public List<GachaResultItemVO> gachaResultItemVOList = new List<GachaResultItemVO>();
        public List<UnitVO> receiveUnitVOList = new List<UnitVO>();
        public Dictionary<int, StoryVO> unitStories = new Dictionary<int, StoryVO>();
    }
}
