using System;

namespace ApexPlanner.PlannerLicense
{
    /// <summary>
    /// The licence fields of a planner configuration, with the organization they are issued for.
    /// </summary>
    public class License
    {
        public LicenseType Type { get; set; }

        public string CompanyName { get; set; }

        public Guid OrganizationId { get; set; }

        public int NumberOfUsers { get; set; }

        public string ActivationDate { get; set; }

        public string ExpirationDate { get; set; }

        public string EndOfManteinanceDate { get; set; }
    }
}
