/*
 * Help master row pairing a scene name with the asset bundle of its help window and a first-time
 * display flag.
 */
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    /// <summary>
    /// シーンヘルプマスタVO
    /// </summary>
    public class SceneHelpMasterVO
    {
        /// <summary>閲覧するヘルプ画面をロードするアセットバンドルのパス</summary>
        public string asset_bundle_path
        {
            get
            {
                // Plain concatenation onto AssetBundlePaths.help_window_path; a null
                // asset_bundle_name leaves just the prefix.
                return AssetBundlePaths.help_window_path + this.asset_bundle_name;
            }
        }

        /// <summary>シーン名</summary>
        public string scene_name;

        /// <summary>参照するウォークスルーのアセットバンドル名</summary>
        public string asset_bundle_name;

        /// <summary>初回表示フラグ</summary>
        public bool show_first_time_flg;
    }
}
