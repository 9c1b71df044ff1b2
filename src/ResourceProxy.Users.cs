using System.Collections.Generic;
using ApexPlanner.PlannerLicense;
using ApexPlanner.Workflow.Models;
using Newtonsoft.Json;

namespace ApexPlanner.Workflow
{
    public partial class ResourceProxy
    {
        /// <summary>
        /// A Demo licence needs exactly its number of active users (code 8); any other licence fails
        /// with code 9 when there are more active users than licensed.
        /// </summary>
        private bool ValidateNumberOfUsers(List<PlannerUser> allUsers)
        {
            _response.LicenseInfo.LicensedUsers = _licenseData.NumberOfUsers;

            if (_licenseData.Type == LicenseType.Demo)
            {
                if (allUsers.Count != _licenseData.NumberOfUsers)
                {
                    _response.ErrorCode = 8;
                    Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                    return false;
                }

                return true;
            }

            if (allUsers.Count > _licenseData.NumberOfUsers)
            {
                _response.LicenseInfo.LicensesNeeded = allUsers.Count - _licenseData.NumberOfUsers;
                _response.ErrorCode = 9;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            return true;
        }
    }
}
