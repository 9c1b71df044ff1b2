/*
 * Tests that run ResourceProxy through the stubbed workflow host on records built in memory and
 * check the ErrorCode and other fields of the JSON it returns. Each Run builds a new service and
 * context, but every run, including concurrent ones, uses the one static ResourceProxy instance.
 * Each test adds records step by step so that a run passes the earlier checks and stops at the
 * code being tested.
 */
using System;
using System.Activities;
using System.Linq;
using System.Threading.Tasks;
using ApexPlanner.Workflow;
using CrmServer;
using Microsoft.Xrm.Sdk;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApexPlanner.Workflow.Tests
{
    public class ResourceProxyTests
    {
        /// <summary>
        /// One user id serves both as the context's user and as the owner of every Configuration,
        /// so by default each configuration belongs to the running user.
        /// </summary>
        private static readonly Guid _userId = Guid.NewGuid();

        private static readonly ResourceProxy _proxy = new ResourceProxy();

        /// <summary>
        /// Runs that include this solution record get past code 1.
        /// </summary>
        private static readonly Entity _solution = new Entity("solution", Guid.NewGuid())
        {
            ["uniquename"] = "ApexPlannerHtmlScheduler_Managed",
            ["version"] = "1.0.261201.1"
        };

        /// <summary>
        /// An active configuration of the test user with every licence field and a key that no
        /// licence signs.
        /// </summary>
        private static Entity Configuration(bool isGlobal, string key = "bm8gbGljZW5jZQ==", int state = 0)
        {
            // The attributes take the same shapes that the stub's Load builds from JSON: option
            // sets, references, a bool, an int and text dates. A statecode of 0 is Active.
            return new Entity("apx_configuration", Guid.NewGuid())
            {
                ["statecode"] = new OptionSetValue(state),
                ["ownerid"] = new EntityReference("systemuser", _userId),
                ["apx_isglobal"] = isGlobal,
                ["apx_licensekey"] = key,
                ["apx_licensetype"] = new OptionSetValue(2),
                ["apx_companyname"] = "Contoso",
                ["apx_number_of_users"] = 5,
                ["apx_license_activation_date"] = "2026-01-01",
                ["apx_license_expiration_date"] = "2099-12-31",
                ["apx_service_expiration_date"] = "2099-12-31"
            };
        }

        /// <summary>
        /// Runs ResourceProxy through the workflow host on these records and returns its Response.
        /// </summary>
        private static JObject Run(params Entity[] records)
        {
            var service = new OrganizationService();
            service.EnableProxyTypes(typeof(ResourceProxy).Assembly);
            service.Records.AddRange(records);

            var invoker = new WorkflowInvoker(_proxy);
            invoker.Extensions.Add(new TracingService());
            // A new organization id on each run goes into the signed licence data, so no key made
            // in advance can match it.
            invoker.Extensions.Add(new WorkflowContext { UserId = _userId, InitiatingUserId = _userId, OrganizationId = Guid.NewGuid() });
            invoker.Extensions.Add(service);
            // Invoke returns outputs keyed by property name; Response holds the JSON string that
            // the activity set.
            return JObject.Parse((string)invoker.Invoke()["Response"]);
        }

        [Fact]
        public void NoPlannerSolutionGivesCode1()
        {
            Assert.Equal(1, (int)Run(Configuration(true))["ErrorCode"]);
        }

        [Fact]
        public void ConfigurationLookupGivesCodes2To4()
        {
            Assert.Equal(2, (int)Run(_solution, Configuration(true, state: 1))["ErrorCode"]);
            // Two active global configurations give code 3 instead of a choice between them.
            Assert.Equal(3, (int)Run(_solution, Configuration(true), Configuration(true))["ErrorCode"]);

            var otherUsers = Configuration(false);
            // Giving this one another owner leaves the test user with one user configuration, so
            // the lookup passes and the run ends at the licence check with code 7.
            otherUsers["ownerid"] = new EntityReference("systemuser", Guid.NewGuid());
            Assert.Equal(7, (int)Run(_solution, Configuration(true), Configuration(false), otherUsers)["ErrorCode"]);
            Assert.Equal(4, (int)Run(_solution, Configuration(true), Configuration(false), Configuration(false))["ErrorCode"]);
        }

        [Fact]
        public void LicenceCheckGivesCodes5To7()
        {
            Assert.Equal(5, (int)Run(_solution, Configuration(true, " "))["ErrorCode"]);
            // Two long-running tasks each make 100 runs on the shared instance at once. Task 1
            // uses a global configuration with a blank key and expects 5; task 0 has only a user
            // configuration and expects 2, so each run must report its own code.
            Task.WaitAll(Enumerable.Range(0, 2).Select(n => Task.Factory.StartNew(() => Assert.All(Enumerable.Range(0, 100),
                i => Assert.Equal(n == 1 ? 5 : 2, (int)Run(_solution, Configuration(n == 1, " "))["ErrorCode"])), TaskCreationOptions.LongRunning)).ToArray());

            var untyped = Configuration(true);
            // Without a licence type, a run with a key that is not blank gives 6.
            untyped.Attributes.Remove("apx_licensetype");
            Assert.Equal(6, (int)Run(_solution, untyped)["ErrorCode"]);

            // Although an active user record for the test user exists, the response after a failed
            // licence check lists no users or facilities and counts zero users.
            var user = new Entity("systemuser", _userId) { ["fullname"] = "Test User", ["isdisabled"] = false };
            var response = Run(_solution, Configuration(true, "not a licence"), user);
            Assert.Equal(7, (int)response["ErrorCode"]);
            Assert.Empty(response["Users"]);
            Assert.Empty(response["Facilities"]);
            Assert.Equal(0, (int)response["LicenseInfo"]["AllUsers"]);
        }

        [Fact]
        public void UserConfigurationTakesTheGlobalLicence()
        {
            // The user configuration's empty key does not give code 5 as a blank global key does;
            // the run reaches the signature check on the global licence instead and gives 7.
            Assert.Equal(7, (int)Run(_solution, Configuration(true), Configuration(false, ""))["ErrorCode"]);
        }
    }
}
