namespace Jalriren.VO
{
    /// <summary>
    /// What the ability lists share across active abilities, passive abilities and passive
    /// statuses, so one list can hold all three.
    /// </summary>
    public interface IPassiveAndActiveVO
    {
        int GetLevel();

        int GetCode();
    }
}
