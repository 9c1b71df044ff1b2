/*
 * Result object that the workflow activity serializes to JSON; the constructor stores the error
 * code and starts with empty license counters, users and facilities, so none is null.
 */
using System.Collections.Generic;

namespace ApexPlanner.Workflow.Models
{
    public class ResourceProxyResponse
    {
        public ResourceProxyResponse(int code)
        {
            ErrorCode = code;
            LicenseInfo = new LicenseInfo();
            Users = new List<PlannerUser>();
            Facilities = new List<PlannerFacility>();
        }

        public int ErrorCode { get; set; }

        public LicenseInfo LicenseInfo { get; set; }

        public List<PlannerUser> Users { get; set; }

        public List<PlannerFacility> Facilities { get; set; }
    }
}
