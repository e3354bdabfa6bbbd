/*
 * One step of a story scene: the speaker's name, dialogue, screen position, facing, effect,
 * expression and panel type, plus the story's BGM and background. The four face path properties
 * all branch on character_type the same way: 0 means no face and returns an empty string, 1 defers
 * to the unit from UnitVO.GetMyUnit(), and any other value builds a path from that number.
 * ReplacePlayerName rewrites name and serif in place from App.core.playerVO, so App.core must be
 * loaded before it runs.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;

namespace Jalriren.VO
{
    /// <summary>
    /// シーンVO
    /// </summary>
    public class SceneVO
    {
        /// <summary>左に表示</summary>
        public const int POSITION_TYPE_L = 1;

        /// <summary>中央に表示</summary>
        public const int POSITION_TYPE_C = 2;

        /// <summary>右に表示</summary>
        public const int POSITION_TYPE_R = 3;

        /// <summary>画面を揺らす</summary>
        public const int EFFECT_TYPE_SHAKE = 1;

        /// <summary>
        /// Values for serif_panel_type; 0 is the default panel.
        /// </summary>
        public const int SERIF_PANEL_TYPE_DEFAULT = 0;
        public const int SERIF_PANEL_SURPRISE = 1;
        public const int SERIF_PANEL_NARRATION = 2;

        /// <summary>ID（backスタックテーブルで使用）</summary>
        public int id;

        /// <summary>story_maetserコード</summary>
        public int story_master_code;

        /// <summary>BGM名　空文字列の場合は.以外の前の曲を流し続ける</summary>
        public string bgm_name;

        /// <summary>初期位置</summary>
        public int position_type;

        /// <summary> キャラクター</summary>
        public int character_type;

        /// <summary>反転する</summary>
        public bool reverse;

        /// <summary> 効果</summary>
		public int effect_type;

		/// <summary> 表情</summary>
		public int expression_type;

		/// <summary>名前</summary>
		public string name;

		/// <summary>登場人物のセリフ</summary>
		public string serif;

        public int serif_panel_type;

		/// <summary>顔画像のパス。</summary>
		public string face_icon_image_path
		{
            get
            {
                if( character_type == 0 ) {
                    return string.Empty;
                }
                else if( character_type == 1 ) {
                    // character_type 1 takes the path from whatever UnitVO.GetMyUnit() returns at
                    // the time of the read; nothing is cached.
                    UnitVO unitVO = UnitVO.GetMyUnit();
                    return unitVO.face_icon_image_path;
    
                }
                else {
                    // Paths ending in .png, unlike the asset bundle properties below, which return
                    // bundle paths without an extension.
                    return "/assets/face/icon/c_0_" + ( character_type ).ZeroPadding( 3 ) + "_0001.png";  
                }
            }
		}

        /// <summary>顔ファイルのパス。</summary>
        public string face_scene_path
        {
            get
            {
                if( character_type == 0 ) {
                    return string.Empty;
                }
                else if( character_type == 1 ) {
                    UnitVO unitVO = UnitVO.GetMyUnit();
                    return unitVO.face_scene_image_path;
                }
                else {
                    return "/assets/face/scene/c_0_" + ( character_type ).ZeroPadding( 3 ) + "_0001.png";
                }
            }
        }

        /// <summary>顔イメージのパス。アセットバンドル</summary>
        public string face_icon_asset_bundle_path
        {
            get
            {
                if( character_type == 0 ) {
                    return string.Empty;
                }
                else if( character_type == 1 ) {
                    UnitVO unitVO = UnitVO.GetMyUnit();
                    // For character_type 1 this returns the unit's face_icon_image_path, the same
                    // value face_icon_image_path gives, not a bundle path built from
                    // AssetBundlePaths.
                    return unitVO.face_icon_image_path;
                }
                else {
                    return AssetBundlePaths.face_icon_path + "c_0_" + ( character_type ).ZeroPadding( 3 ) + "_0001";
                }
            }
        }

        /// <summary>顔画像のパス。</summary>
        public string face_scene_asset_bundle_path
        {
            get
            {
                if( character_type == 0 ) {
                    return string.Empty;
                }
                else if( character_type == 1 ) {
                    UnitVO unitVO = UnitVO.GetMyUnit();
                    // Likewise returns the unit's face_scene_image_path for character_type 1.
                    return unitVO.face_scene_image_path;
                }
                else {
                    return AssetBundlePaths.face_scene_path + "c_0_" + ( character_type ).ZeroPadding( 3 ) + "_0001";
                }
            }
        }

        /// <summary>ストーリーの背景イメージ</summary>
        public string story_bg_asset_bundle_path
        {
            get
            {
                // story_master_code is appended as a plain number: 3 gives story_bg_path + "3".
                return AssetBundlePaths.story_bg_path + story_master_code;
            }

        }

		public void ReplacePlayerName()
		{
			// Null fields are skipped; only non-null text is rewritten.
			if (this.name != null)
			{
				// Every "(player)" occurrence is replaced and the field overwritten, so a second
				// call finds nothing left to replace unless the player's name itself contains the
				// marker.
				var name = this.name.Replace("(player)", App.core.playerVO.name);
				this.name = name;
			}

			if (this.serif != null)
			{
				var serif = this.serif.Replace("(player)", App.core.playerVO.name);
				this.serif = serif;
			}
		}
	}
}
