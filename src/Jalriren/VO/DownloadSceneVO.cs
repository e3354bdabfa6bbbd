/*
 * Holds the text and job fields for one entry and derives an image name and a face scene asset
 * path from job_code.
 */
namespace Jalriren.VO
{
    using Core.AssetBundle;

    public class DownloadSceneVO
    {
        public int sort_order;
        public int job_code;
        public string guide_serif;
        public int job_kind;
        public string flavor_text;
        public string job_name;

        public string image_name
        {
            // For job_code 12 this gives "c_0_12_0001".
            get { return "c_0_" + job_code + "_0001"; }
        }

        public string face_scene_image_path
        {
            get { return AssetBundlePaths.face_scene_path + image_name; }
        }
    }
}
