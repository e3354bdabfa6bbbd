/*
 * Adds enemy-specific fields to UnitVOBase, including image paths and an icon path built from
 * graphic.
 */
using UnityEngine;

namespace Jalriren.VO
{
    using Core.AssetBundle;

    public class EnemyUnitVO : UnitVOBase
    {
        public int code;
        public string chip_path;	    //チップ画像パス
        public string thumb_small_path;	//小サムネイル画像パス
        public string thumb_large_path;	//大サムネイル画像パス
        public string graphic;

        public string icon_path
        {
            // Follows the same path rule as EnemyCatalogVO.monster_small_icon_path.
            get { return AssetBundlePaths.monster_small_icon_path + graphic; }
        }

        public string size;
        public int real_hp;
        public int real_mp;
        public int max_hp;
        public int max_mp;
        public int hate_unit_id;
        /// <summary>
        /// Defaults to 1, not 0.
        /// </summary>
        public int pos = 1;         //立ち位置
    }

}
