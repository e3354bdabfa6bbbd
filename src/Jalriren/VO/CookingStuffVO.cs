/*
 * One required ingredient: its code, name, required quantity and display count.
 */
namespace Jalriren.VO
{
    public class CookingStuffVO
    {
        public int code;
        public string name;
        /// <summary>数量(1以上)</summary>
        public int quantity;
        /// <summary>表示数</summary>
        public int num;
    }
}
