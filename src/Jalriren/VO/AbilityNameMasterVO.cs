/*
 * Declares an empty value class that holds no fields or members.
 */
namespace Jalriren.VO {
    public class AbilityNameMasterVO
    { 
    }
}
