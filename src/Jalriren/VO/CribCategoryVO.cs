/*
 * A category with its own title and content, holding a CribVO list that starts empty.
 */
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class CribCategoryVO
    {
        public int id;
        public int code;
        public int category;
        public string title;
        public string content;
        public List<CribVO> cribVOList = new List<CribVO>();
    }
}
