namespace ApexPlanner.PlannerLicense
{
    /// <summary>
    /// Licence type, read from the configuration's licence type option set.
    /// </summary>
    public enum LicenseType
    {
        Demo = 1,
        Perpetual = 2
    }
}
