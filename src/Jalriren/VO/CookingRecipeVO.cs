/*
 * Describes one cooking recipe: its time, level and money requirements, the dish item, a cooking
 * flag and the list of required ingredients. Two static helpers compare recipes by level and by
 * ranking flag.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class CookingRecipeVO
    {
        /// <summary>料理レシピ一覧：ID</summary>
        public int id;
        /// <summary>Code</summary>
        public int code;
        /// <summary>料理制作に必要な時間(分)</summary>
        public int cooking_time_min;
        /// <summary>調理ランキング表示</summary>
        public bool ranking;
        /// <summary>ユーザーの調理スキルのレベル制限</summary>
        public int required_cooking_level;
        /// <summary>調理に必要なお金</summary>
        public int required_money;

        /// <summary>アイテム情報(料理アイテム)</summary>
        public ItemVO itemVO;

        /// <summary>調理中判定</summary>
        public bool is_cooking;

        /// <summary>調理に必要なアイテムのリスト</summary>
        public List<CookingStuffVO> required_stuffs = new List<CookingStuffVO>();

        //==========================================================================
        /// <summary>調理スキルのレベルを小さい順に並び替えます</summary>
        //==========================================================================
        public static double required_cooking_level_Ascending(CookingRecipeVO x, CookingRecipeVO y)
        {
            // Returns the level difference as a double; for example, levels 5 and 3 give 2, so a
            // positive result means x has the higher level.
            return x.required_cooking_level - y.required_cooking_level;
        }

        //==========================================================================
        /// <summary>ランキングの高い順に並び替えます</summary>
        //==========================================================================
        public static double ranking_Ascending(CookingRecipeVO x, CookingRecipeVO y)
        {
            // Returns 0 when both flags match, 1 when only x is ranked, and -1 when only y is
            // ranked.
            if (x.ranking == y.ranking)
            {
                return 0;
            }
            if (x.ranking)
            {
                return 1;
            }
            return -1;
        }
    }
}
