using UnityEngine;

namespace Jalriren.VO
{
    /// <summary>
    /// ページャーVO
    /// </summary>
    public class PagerVO
    {
        public int total_count;          // 総件数
        public int per_page;             // 1ページにつき何件
        public int current_page;         // 今のページ
        public int total_pages;          // 全部で何ページあるか？
    }
}
