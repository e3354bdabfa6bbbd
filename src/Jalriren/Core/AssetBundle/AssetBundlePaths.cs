/*
 * Keeps the folder layout for asset bundles under Assets/BundleAssets. Each category path joins an
 * asset-type prefix and a subfolder and ends with a slash. The all array lists every category path
 * once, and buildTargetPaths turns that list into full project paths for building. firstDownload
 * picks nine of those categories. The platform helper gives the bundle folder name for the running
 * device, and GetRelativePath returns the configured asset bundle server.
 */
using System.Linq;
using UnityEngine;

namespace Jalriren.Core.AssetBundle
{
    public class AssetBundlePaths
    {
        public const string assetRootPath = "Assets/BundleAssets";
        private const string texture2dPath = "texture2d";
        private const string gameobjectPath = "gameobject";
        private const string textassetPath = "textasset";
        private const string audioclipPath = "audioclip";
        // 出力フォルダ、パス
        public static readonly string buildOutputPath = "asset_bundles";
        public static readonly string face_icon_path = texture2dPath + "/face_icon/";
        public static readonly string face_scene_path = gameobjectPath + "/face_scene/";
        public static readonly string char_chip_path = gameobjectPath + "/char_chip/";
        public static readonly string effect_chip_path = gameobjectPath + "/effect_chip/";
        public static readonly string monster_small_icon_path = texture2dPath + "/monster_small_icon/";
        public static readonly string boss_chip_path = gameobjectPath + "/boss_chip/";
        public static readonly string enemy_chip_path = gameobjectPath + "/enemy_chip/";
        /// <summary>
        /// The bgm, se and jingle categories use the gameobject prefix, giving for example
        /// "gameobject/bgm/".
        /// </summary>
        public static readonly string bgm_path = gameobjectPath + "/bgm/";
        public static readonly string se_path = gameobjectPath + "/se/";
        public static readonly string jingle_path = gameobjectPath + "/jingle/";
        public static readonly string skill_icon_path = texture2dPath + "/skill_icon/";
        public static readonly string battle_field_path = gameobjectPath + "/battle_field/";
        public static readonly string face_paper_path = texture2dPath + "/face_paper/";
        /// <summary>
        /// Nested categories keep both levels, so this resolves to "gameobject/field_map/bg/".
        /// </summary>
        public static readonly string field_map_bg_path = gameobjectPath + "/field_map/bg/";
        public static readonly string field_map_bg_texture_path = texture2dPath + "/field_map_bg_texture/";
        public static readonly string field_map_part_path = gameobjectPath + "/field_map/part/";
        public static readonly string field_map_object_path = gameobjectPath + "/field_map/object/";
        public static readonly string story_bg_path = gameobjectPath + "/story_bg/";
        public static readonly string opening_movie_bg_path = gameobjectPath + "/movie/";
        public static readonly string help_window_path = gameobjectPath + "/help_window/";
        public static readonly string stamp_path = texture2dPath + "/stamp/";
        public static readonly string opening_path = gameobjectPath + "/opening/";
        public static readonly string item_icon_path = texture2dPath + "/item_icon/";

        /// <summary>
        /// Holds all 23 category paths declared above, each once. A new category is left out of
        /// buildTargetPaths unless it is also added here.
        /// </summary>
        public static readonly string[] all = new string[]
        {
            boss_chip_path,
            enemy_chip_path,
            bgm_path,
            se_path,
            jingle_path,
            char_chip_path,
            effect_chip_path,
            face_icon_path,
            monster_small_icon_path,
            skill_icon_path,
            battle_field_path,
            face_scene_path,
            face_paper_path,
            field_map_bg_path,
            field_map_bg_texture_path,
            field_map_part_path,
            field_map_object_path,
            story_bg_path,
            opening_movie_bg_path,
            help_window_path,
            stamp_path,
            opening_path,
            item_icon_path
        };

        /// <summary>
        /// Every entry here also appears in all.
        /// </summary>
        public static readonly string[] firstDownload = new string[]
        {
            face_icon_path,
            face_paper_path,
            story_bg_path,
            help_window_path,
            char_chip_path,
            effect_chip_path,
            bgm_path,
            se_path,
            jingle_path
        };

        public static string[] buildTargetPaths
        {
            get
            {
                // Builds a new array on each read. For example, bgm_path becomes
                // "Assets/BundleAssets/gameobject/bgm/", keeping the trailing slash.
                return all.Select(str => assetRootPath + "/" + str).ToArray();
            }
        }

        public static string GetPlatformFolderForAssetBundles()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                // Any platform other than Android and iPhone gets null, including editor
                // platforms, so callers must handle a null folder name.
                default:
                    return null;
            }
        }

        public static string GetRelativePath()
        {
            // Returns the assetBundleServer value from the ServerConfig singleton as it is,
            // without building a path.
            return ServerConfig.Instance.assetBundleServer;
        }
    }
}
