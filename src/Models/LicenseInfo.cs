namespace ApexPlanner.Workflow.Models
{
    /// <summary>
    /// Counters reported with the proxy response. EnabledUsers and UsersWithPermissions stay 0.
    /// </summary>
    public class LicenseInfo
    {
        public int LicensedUsers { get; set; }

        public int AllUsers { get; set; }

        public int EnabledUsers { get; set; }

        public int UsersWithPermissions { get; set; }

        public int LicensesNeeded { get; set; }
    }
}
