/*
 * MonoBehaviour holding a price-change campaign's display window, changed price, banner and detail
 * link; IsOpen decides whether the campaign is still running by parsing view_limit_to.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Jalriren.VO
{
    /// <summary>
    /// アイテム課金キャンペーンVO
    /// キャンペーン値段変更がない場合はnullで帰ってくる
    /// </summary>
    public class PaymentCampaignVO : MonoBehaviour
    {
        /// <summary>公開開始日</summary>
        public string view_limit_from;
        /// <summary>公開終了日</summary>
        public string view_limit_to;
        /// <summary>変更金額</summary>
        public int required_price;
        /// <summary>バナーパス</summary>
        public string banner_path;
        /// <summary>詳細URL</summary>
        public string information_url;

        /// <summary>
        /// キャンペーン開催中か否かを返す
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get
            {
                bool result = false;

                // view_limit_to must hold a date part and a time part separated by one space,
                // written as year/month/day and hour:minute.
                var ary = view_limit_to.Split(' ');

                // int.Parse throws on any non-numeric piece, and a missing piece makes the
                // indexing below throw.
                var date = ary[0].Split('/').Select(s => int.Parse(s)).ToArray();
                var time = ary[1].Split(':').Select(s => int.Parse(s)).ToArray();

                DateTime endDate = new DateTime(date[0], date[1], date[2], time[0], time[1], 0);

                // Compared with local DateTime.Now; the end minute itself still counts as open,
                // and view_limit_from is not checked here.
                if (endDate.Subtract(DateTime.Now).TotalMilliseconds >= 0)
                {
                    result = true;
                }

                return result;
            }
        }
    }
}
