/*
 * Pairs a drawn item with a flag marking it as new.
 */
namespace Jalriren.VO
{
    public class GachaResultItemVO
    {
        public ItemVO itemVO;
        public bool is_new;
    }
}
