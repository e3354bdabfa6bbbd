/*
 * Holds what an evolution needs and yields: soul requirements, then the job produced on success
 * and the job produced on an accident, each with stars, kind, level, experience, rarity and code.
 * Setting either face name looks up a JobImageMastersVO at once and caches it. The image path
 * properties read only from that cached record.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.VO
{
    public class EvolveVO
    {
        public int require_soul_code;
        public int require_soul_num;
        public int require_almighty_soul_num;
        
        public string success_job_name;
        public int success_job_star_num;
        public int success_job_kind;
        public bool success_job_over_cap;
        public int success_job_level;
        public int success_job_exp;
        public int success_job_next_exp;
        public int success_job_rarity;
        public int success_job_code;
        private JobImageMastersVO _success_jobImageMaster;

        private string _success_job_face_name;
        
        public string success_job_face_name 
        { 
            get { 
                return _success_job_face_name; 
            }
            set { 
                _success_job_face_name = value; 
                // The lookup runs on every assignment, so a new name replaces the cached record
                // that both success path getters read.
                _success_jobImageMaster = JobImageMastersVO.FindBy(_success_job_face_name);
            }
        }
        
        public string success_job_face_summon_image_path
        {
            // Has no null guard like the accident getters, so reading it while
            // _success_jobImageMaster is null, as before success_job_face_name is set, throws
            // NullReferenceException.
            get { return _success_jobImageMaster.face_summon_image_path; }
        }
        
        public string success_job_chip_path
        {
            get { return _success_jobImageMaster.chip_path; }
        }
        
        public string accident_job_name;
        public int accident_job_star_num;
        public int accident_job_kind;
        public bool accident_job_over_cap;
        public int accident_job_level;
        public int accident_job_exp;
        public int accident_job_next_exp;
        public int accident_job_rarity;
        public int accident_job_code;
        private JobImageMastersVO _accident_jobImageMaster;
        
        private string _accident_job_face_name;
        
        public string accident_job_face_name 
        { 
            get { 
                return _accident_job_face_name; 
            }
            set { 
                _accident_job_face_name = value;
                _accident_jobImageMaster = JobImageMastersVO.FindBy(_accident_job_face_name);
            }
        }
        
        public string accident_job_face_summon_image_path
        {
            get 
            {
                // A missing record, as before accident_job_face_name is set, gives an empty string
                // instead of throwing; accident_job_chip_path below behaves the same way.
                if (_accident_jobImageMaster == null) return string.Empty;
                return _accident_jobImageMaster.face_summon_image_path; 
            }
        }
        
        public string accident_job_chip_path
        {
            get 
            {
                if (_accident_jobImageMaster == null) return string.Empty;
                return _accident_jobImageMaster.chip_path; 
            }
        }

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<ItemVO> itemVOs = new List<ItemVO>();
    }
}
