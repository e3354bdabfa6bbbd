/*
 * Derives every asset path for a face name once, in the constructor, and exposes each through a
 * getter-only property, so an instance never changes after construction. FindBy searches the
 * shared App.core.jobImageMasters list by face name.
 */
using Jalriren.Core;

namespace Jalriren.VO{
    public class JobImageMastersVO
  {
        string _face_name;
        string _chip_path;
        string _face_icon_image_path;
        string _face_cutin_image_path;
        string _face_paper_image_path;
        string _face_summon_image_path;
        string _face_scene_image_path;
        string _face_head_image_path;

    /// <summary>
    /// Each path is a fixed folder, then "c_", the face name and "_0001"; for face name "abc" the
    /// icon path is "/assets/face/icon/c_abc_0001.png", while the chip path ends in ".swf".
    /// </summary>
    public JobImageMastersVO (string a_face_name)
        {
            _face_name = a_face_name;

            _chip_path = "/assets/char_chip/c_" + _face_name + "_0001.swf";
            _face_icon_image_path = "/assets/face/icon/c_" + _face_name + "_0001.png";
            _face_cutin_image_path = "/assets/face/cutin/c_" + _face_name + "_0001.png";
            _face_paper_image_path = "/assets/face/paper/c_" + _face_name + "_0001.png";
            _face_summon_image_path = "/assets/face/summon/c_" + _face_name + "_0001.png";
            _face_scene_image_path = "/assets/face/scene/c_" + _face_name + "_0001.png";
            _face_head_image_path = "/assets/face/head/c_" + _face_name + "_0001.png";
        }

        public string face_name
        {
            get { return _face_name; }
        }

        public string chip_path
        {
            get { return _chip_path; }
        }

        public string face_icon_image_path
        {
            get { return _face_icon_image_path; }
        }

        public string face_cutin_image_path
        {
            get { return _face_cutin_image_path; }
        }

        public string face_paper_image_path
        {
            get { return _face_paper_image_path; }
        }

        public string face_summon_image_path
        {
            get { return _face_summon_image_path; }
        }

        public string face_scene_image_path
        {
            get { return _face_scene_image_path; }
        }

        public string face_head_image_path
        {
            get { return _face_head_image_path; }
        }

        //指定したface_nameの職種を取得する。
        public static JobImageMastersVO FindBy (string face_name)
        {
            // Linear scan using ordinal string equality; when face names repeat, the first match
            // wins, and no match returns null, so callers must null-check the result.
            foreach (var jobImageMaster in App.core.jobImageMasters)
            {
                if (jobImageMaster.face_name == face_name)
                {
                    return jobImageMaster;
                }
            }

            return null;
        }
    }
}
