/*
 * One titled entry with content and a category code field.
 */
namespace Jalriren.VO
{
    public class CribVO
    {
        public int id;
        public int crib_category_master_code;
        public string title;
        public string content;
    }
}
