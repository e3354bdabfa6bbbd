/*
 * Describes one event banner: its image, link, display window, target OS and opener kind, with
 * absoluteUrl turning a relative link into a full one.
 */
using System;

namespace Jalriren.VO
{
    public class EventBannerVO
    {
        public enum OS_TYPE : int
        {
            all = 0,
            ios = 1,
            android = 2,
        }
        public enum OPENER_TYPE : int
        {
            webview = 0,
            browser = 1,
        }

        public string image_path;
        public string url;
        public DateTime begin_time;
        public DateTime end_time;
        public int os_type;
    	public int opener_type;

        /// <summary>
        /// A url starting with "http", which also covers "https", is returned unchanged; otherwise
        /// siteHost and a slash are prefixed, so "event/a" becomes siteHost + "/event/a". A null
        /// url throws.
        /// </summary>
        public string absoluteUrl
        {
            get
            {
                if (url.StartsWith("http")) {
                    return url;
                }
                return Jalriren.Core.ServerConfig.Instance.siteHost + "/" + url;
            }
        }
    }
}
