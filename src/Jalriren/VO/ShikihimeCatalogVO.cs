using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// 式姫糧紋録管理VO
    /// </summary>
    public class ShikihimeCatalogVO
    {
        /// <summary>clientにない</summary>
        public const int GUIDE_STATUS_UNKNOWN = 1;

        /// <summary>知ってる＊＊＊(アイコン見たことある？AWSから持ってきたグレーアイコンとか)</summary>
        public const int GUIDE_STATUS_KNOW = 2;

        /// <summary>持ってる　アイコンカラーで表示</summary>
        public const int GUIDE_STATUS_HOLD = 3;


        /// <summary>UnitVO</summary>
        public UnitVO unitVO;

    }
}
