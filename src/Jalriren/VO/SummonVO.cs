/*
 * Holds one summonable job's soul requirements and unit, and looks up its job image master by
 * face_name to get the face icon path.
 */
using LitJson;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	public class SummonVO
	{
		public int id;
		public int code;
		public string job_name;
		public SummonItemVO summon_itemVO;
		public int has_item_num;
		public int require_soul_code;
		public int require_soul_num;
		public int require_almighty_soul_num;
		public UnitVO summonUnitVO;
		public bool special;
        public string face_name;

        public string face_icon_image_path
        {
            get
            {
                // The lookup runs on first access and is cached, so a later change to face_name
                // does not refresh the path.
                if (_jobImageMaster == null) _jobImageMaster =  JobImageMastersVO.FindBy(face_name);
                return _jobImageMaster.face_icon_image_path;
            }
        }
        private JobImageMastersVO _jobImageMaster;
    }
}
