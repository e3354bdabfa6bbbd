namespace Jalriren.VO
{
    /// <summary>
    /// Job codes with a meaning of their own: NON is the 0 of an entry without a job.
    /// </summary>
    public enum JobCode
    {
        NON = 0,
    }
}
