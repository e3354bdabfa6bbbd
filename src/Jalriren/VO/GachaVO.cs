/*
 * Describes one gacha entry: kind constants, friend gacha point and chain limits, job name, unit
 * or item, flags, weight, probability and face name. The job image record is looked up from
 * face_name and cached on first need. setJobImageMaster can prime that cache or force a refresh.
 */
using Jalriren.VO;

namespace Jalriren.VO
{
    public class GachaVO
    {
        public const int GACHA_KIND_SILVER = 1;								// シルバー
        public const int GACHA_KIND_GOLD = 2;									// ゴールド
        public const int GACHA_KIND_SKILLBOOK = 3;						// スキルブック
        public const int GACHA_KIND_FRIEND = 101;								// フレンド召喚
    
        public const int USE_FRIEND_GACHA_POINT_ONCE = 200;		 // 1度に使うフレンドガチャポイント（固定値）
        public const int FRIEND_GACHA_CHAIN_MAX = 10;				   // フレンドガチャの装填できる最大数（固定値）

        public int id;
        public int code;
        public int kind;
        public string job_name;
        public UnitVO unitVO;
        public ItemVO itemVO;
        public bool is_new;
        public bool is_special;
        public bool is_rate_up;
        public int weight;
        public float probability;
        public string face_name;
        private JobImageMastersVO _jobImageMaster;

        /// <summary>
        /// Looks up only when the cache is empty or reload is true; after face_name changes,
        /// passing reload is the only way to refresh the record.
        /// </summary>
        public void setJobImageMaster(bool reload = false)
        {
            if (reload || this._jobImageMaster == null)
            {
                this._jobImageMaster = JobImageMastersVO.FindBy(this.face_name);
            }
        }
        
        public string face_summon_image_path
        {
            get
            {
                // An empty cache triggers the lookup here, so the image paths can be read without
                // calling setJobImageMaster first; once cached, a changed face_name is not
                // noticed.
                if (this._jobImageMaster == null) {
                    this._jobImageMaster = JobImageMastersVO.FindBy(this.face_name);
                }

                return this._jobImageMaster.face_summon_image_path;
            }
        }
        
        public string face_paper_image_path
        {
            get
            {
                if (this._jobImageMaster == null) {
                    this._jobImageMaster = JobImageMastersVO.FindBy(this.face_name);
                }

                return this._jobImageMaster.face_paper_image_path;
            }
        }
    }
}
