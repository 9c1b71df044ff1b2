/*
 * Workflow activity that checks the organization's Planner license and returns enabled users and
 * facilities as JSON in the Response output. Execute reads a release date from the solution
 * version, picks the single global configuration (merged with the initiating user's own
 * configuration if one exists), validates the license key, the user count and the dates, then
 * queries enabled users and equipment. A failed check sets a numeric code on the shared response
 * and writes it to the output before Execute returns, and an exception sets code 1. Helpers share
 * run state through thread-static fields, so Execute must fill them before any helper runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApexPlanner;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Workflow;
using System.Activities;
using Microsoft.Xrm.Sdk.Client;
using ApexPlanner.PlannerLicense;
using ApexPlanner.Workflow.Entities;
using ApexPlanner.Workflow.Models;
using Newtonsoft.Json;

namespace ApexPlanner.Workflow
{
    public partial class ResourceProxy : CodeActivity
    {
        /// <summary>
        /// Planner security role name; nothing here reads it.
        /// </summary>
        private const string PlannerSecurityRoleName = "Apex Planner User";
        /// <summary>
        /// Prefix matched against solution unique names in GetSolutionReleaseDate; the first
        /// match's version supplies the release date.
        /// </summary>
        private const string PlannerSolutionName = "ApexPlannerHtmlScheduler";

        /// <summary>
        /// Starts with code 0, which means success. Each failing check overwrites the code and
        /// writes the response itself. Run state is per thread: the host runs one cached instance
        /// on many threads.
        /// </summary>
        [ThreadStatic] private static ResourceProxyResponse _response;

        /// <summary>
        /// Receives the serialized _response: after a full run, after a failed check, or from the
        /// catch block.
        /// </summary>
        [Output("Response")]
        public OutArgument<string> Response { get; set; }

        [ThreadStatic] private static ITracingService _tracer;
        [ThreadStatic] private static CodeActivityContext _executionContext;
        [ThreadStatic] private static IWorkflowContext _context;
        [ThreadStatic] private static OrganizationServiceContext _orgContext;
        /// <summary>
        /// Id of the one active global configuration, stored by GetConfiguration.
        /// </summary>
        [ThreadStatic] private static Guid _globalConfigurationId;
        /// <summary>
        /// Built by ValidateConfiguration and read later by ValidateDates, so the configuration
        /// check must run first.
        /// </summary>
        [ThreadStatic] private static License _licenseData;
        /// <summary>
        /// Taken from the solution version and compared with the end-of-maintenance date in
        /// ValidateDates.
        /// </summary>
        [ThreadStatic] private static DateTime _releaseDate;

        protected override void Execute(CodeActivityContext executionContext)
        {
            _tracer = executionContext.GetExtension<ITracingService>();
            _context = executionContext.GetExtension<IWorkflowContext>();
            var serviceFactory = executionContext.GetExtension<IOrganizationServiceFactory>();
            // Queries run under _context.UserId's privileges, while GetConfiguration matches
            // owners against InitiatingUserId.
            var service = serviceFactory.CreateOrganizationService(_context.UserId);
            _orgContext = new OrganizationServiceContext(service);

            _executionContext = executionContext;
            // A fresh response is needed on every run because the thread-static field may still
            // hold codes and lists from an earlier run on this thread.
            _response = new ResourceProxyResponse(0);

            try
            {
                _tracer.Trace("Resource Proxy started");

                //
                // ** Retrieving solution info
                //
                _releaseDate = GetSolutionReleaseDate();

                //
                // ** Retrieving configurations
                //

                var configurations = _orgContext.CreateQuery<apx_configuration>()
                    .Where(c => c.statecode == apx_configurationState.Active)
                    .ToList();

                _tracer.Trace("Configurations retrieved");

                var currentConfiguration = GetConfiguration(configurations);

                // A null result means GetConfiguration has already set the code and written the
                // output.
                if (currentConfiguration == null)
                {
                    return;
                }

                //
                // ** Validating license
                //

                _tracer.Trace("Current configuration is {0} with id {1}", currentConfiguration.apx_name, currentConfiguration.Id);

                // Besides checking the key, this fills _licenseData, which later steps read.
                if (!ValidateConfiguration(currentConfiguration))
                {
                    return;
                }

                _tracer.Trace("License is valid");

                var allUsers = _orgContext.CreateQuery<SystemUser>()
                    .Where(u => u.IsDisabled.Value == false)
                    .Select(u => new PlannerUser { Id = u.Id, Name = u.FullName })
                    .ToList();

                // Set before the user-count check, so the count appears in the JSON even when that
                // check fails.
                _response.LicenseInfo.AllUsers = allUsers.Count;

                _tracer.Trace("Retrieved {0} active users", allUsers.Count);

                //
                // ** Validating number of users and filling up users list
                //

                if (!ValidateNumberOfUsers(allUsers))
                {
                    return;
                }

                _tracer.Trace("Licensed user number is valid");

                //
                // ** Checking dates
                //

                if (!ValidateDates())
                {
                    return;
                }

                _tracer.Trace("License dates are valid");

                // Assigned only after all checks pass; on an earlier failure Users stays the
                // constructor's empty list.
                _response.Users = allUsers;

                // Only enabled equipment records are returned, as id and name pairs.
                var allFacilities = _orgContext.CreateQuery<Equipment>()
                    .Where(e => e.IsDisabled.Value == false)
                    .Select(e => new PlannerFacility { Id = e.Id, Name = e.Name })
                    .ToList();

                _response.Facilities = allFacilities;

                _tracer.Trace("Retrieved {0} active facilities", allFacilities.Count);

                //
                // ** Returning response
                //

                Response.Set(executionContext, JsonConvert.SerializeObject(_response));
            }
            catch (Exception)
            {
                // Covers throws from any step, such as a missing solution or an unparsable date;
                // values already set on the response, such as AllUsers, stay in the output.
                _response.ErrorCode = 1;
                Response.Set(executionContext, JsonConvert.SerializeObject(_response));
            }
        }

        /// <summary>
        /// Counts global and user configurations and fails with code 2 (no global), 3 (several
        /// global) or 4 (several for this user). For example, one global plus one configuration
        /// owned by the initiating user returns the merged pair, and one global alone is returned
        /// as is.
        /// </summary>
        private apx_configuration GetConfiguration(List<apx_configuration> configurations)
        {
            var globalConfigurations = configurations.Where(c => c.apx_IsGlobal != null && c.apx_IsGlobal.Value).ToList();
            // A null apx_IsGlobal counts as a user configuration; configurations owned by other
            // users are ignored.
            var userConfigurations = configurations.Where(c => c.OwnerId != null && c.OwnerId.Id == _context.InitiatingUserId && (c.apx_IsGlobal == null || !c.apx_IsGlobal.Value)).ToList();

            if (globalConfigurations.Count == 0)
            {
                _response.ErrorCode = 2;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return null;
            }

            if (globalConfigurations.Count > 1)
            {
                _response.ErrorCode = 3;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return null;
            }

            if (userConfigurations.Count > 1)
            {
                _response.ErrorCode = 4;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return null;
            }

            _globalConfigurationId = globalConfigurations.First().Id;

            if (!userConfigurations.Any())
            {
                return globalConfigurations.First();
            }

            return MergeConfigurations(globalConfigurations.First(), userConfigurations.First());

        }

        /// <summary>
        /// Fails with code 5 for a blank key, 6 when building the License throws (for example when
        /// apx_LicenseType has no value), and 7 when LicenseFactory rejects the key. A missing user
        /// count becomes 0.
        /// </summary>
        private bool ValidateConfiguration(apx_configuration configuration)
        {
            if (string.IsNullOrWhiteSpace(configuration.apx_licensekey))
            {
                _response.ErrorCode = 5;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            try
            {
                _licenseData = new License
                {
                    Type = (LicenseType)configuration.apx_LicenseType.Value,
                    CompanyName = configuration.apx_CompanyName,
                    OrganizationId = _context.OrganizationId,
                    NumberOfUsers = configuration.apx_number_of_users ?? 0,
                    ActivationDate = configuration.apx_license_activation_date,
                    ExpirationDate = configuration.apx_license_expiration_date,
                    EndOfManteinanceDate = configuration.apx_service_expiration_date
                };
            }
            catch (Exception)
            {
                _response.ErrorCode = 6;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            // In case of Demo license, number of users must be the same as in the license,
            // so user number will not be considered at license validation
            var initialNumberOfUsers = _licenseData.NumberOfUsers;
            if (_licenseData.Type == LicenseType.Demo)
            {
                _licenseData.NumberOfUsers = 0;
            }

            var isValid = LicenseFactory.IsValid(_licenseData, configuration.apx_licensekey);

            // Restores the configured count after validation so later steps read the stored value.
            if (_licenseData.Type == LicenseType.Demo)
            {
                _licenseData.NumberOfUsers = initialNumberOfUsers;
            }

            if (!isValid)
            {
                _response.ErrorCode = 7;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares by UTC calendar day, so a license that expires today still passes and only a
        /// later day gives code 10. Perpetual licenses skip the expiry check. Code 11 applies to
        /// every type when the release date is after the end of maintenance. A date string that
        /// does not parse throws and ends as code 1 in Execute.
        /// </summary>
        private bool ValidateDates()
        {
            var now = DateTime.UtcNow;

            var today = now.Date;

            if (_licenseData.Type != LicenseType.Perpetual && today > DateTime.Parse(_licenseData.ExpirationDate))
            {
                _response.ErrorCode = 10;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            if (_releaseDate > DateTime.Parse(_licenseData.EndOfManteinanceDate))
            {
                _response.ErrorCode = 11;
                Response.Set(_executionContext, JsonConvert.SerializeObject(_response));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every license field from the global configuration onto the user entity in memory
        /// and returns it. The user's other fields are kept, so license data always comes from the
        /// global record.
        /// </summary>
        private static apx_configuration MergeConfigurations(apx_configuration globalConfiguration, apx_configuration userConfiguration)
        {
            userConfiguration.apx_LicenseType = globalConfiguration.apx_LicenseType;
            userConfiguration.apx_licensekey = globalConfiguration.apx_licensekey;
            userConfiguration.apx_CompanyName = globalConfiguration.apx_CompanyName;
            userConfiguration.apx_number_of_users = globalConfiguration.apx_number_of_users;
            userConfiguration.apx_license_activation_date = globalConfiguration.apx_license_activation_date;
            userConfiguration.apx_license_expiration_date = globalConfiguration.apx_license_expiration_date;
            userConfiguration.apx_service_expiration_date = globalConfiguration.apx_service_expiration_date;

            return userConfiguration;
        }

        /// <summary>
        /// Takes the third dot-separated segment of the first matching solution's version and reads
        /// it as six digits: two each for year, month and day. A version with fewer than three
        /// segments, or no matching solution, throws and yields code 1.
        /// </summary>
        private DateTime GetSolutionReleaseDate()
        {
            var solution = _orgContext.CreateQuery<Solution>().First(s => s.UniqueName.StartsWith(PlannerSolutionName));
            var solutionVersion = solution.Version;
            var releaseDate = solutionVersion.Split('.')[2];
            return DateTime.ParseExact(releaseDate, @"yyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
