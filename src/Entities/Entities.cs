/*
 * Early-bound classes that give typed access to four CRM record types by reading and writing the
 * record's attribute collection under fixed logical names. The ProxyTypesAssembly attribute and
 * the EntityLogicalName attribute on each class let a service return records as these classes; the
 * stub service's EnableProxyTypes finds them through EntityLogicalName alone. Getters go through
 * GetAttributeValue, so an attribute missing from the record gives null for strings, references,
 * option sets and nullable values, rather than an error.
 */
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

[assembly: ProxyTypesAssembly]

namespace ApexPlanner.Workflow.Entities
{
    /// <summary>
    /// State of a planner configuration record; only active records are read.
    /// </summary>
    public enum apx_configurationState
    {
        /// <summary>
        /// The statecode getter casts the option set's number straight to this enum, so Active must
        /// stay 0; a record with state 1 becomes an unnamed value, not an exception.
        /// </summary>
        Active = 0
    }

    /// <summary>
    /// Planner configuration: one global record and optional per-user records.
    /// </summary>
    [EntityLogicalName("apx_configuration")]
    public partial class apx_configuration : Entity
    {
        /// <summary>
        /// This constant is passed to the base constructor and repeated in the class attribute, and
        /// both must match the table name the queries use.
        /// </summary>
        public const string EntityLogicalName = "apx_configuration";

        public apx_configuration() : base(EntityLogicalName)
        {
        }

        [AttributeLogicalName("apx_name")]
        public string apx_name
        {
            // Read-only because nothing here writes the name; a missing attribute gives null.
            get { return GetAttributeValue<string>("apx_name"); }
        }

        [AttributeLogicalName("statecode")]
        public apx_configurationState? statecode
        {
            get
            {
                // Reading the option set first separates an absent statecode, which gives null,
                // from a present one, so null never reaches the cast.
                var optionSet = GetAttributeValue<OptionSetValue>("statecode");
                if (optionSet != null)
                {
                    // Example: a stored OptionSetValue(0) becomes apx_configurationState.Active.
                    return (apx_configurationState)optionSet.Value;
                }
                return null;
            }
        }

        [AttributeLogicalName("ownerid")]
        public EntityReference OwnerId
        {
            // A reference whose Id is the owning user or team; comparing it to a user id is left
            // to the callers.
            get { return GetAttributeValue<EntityReference>("ownerid"); }
        }

        [AttributeLogicalName("apx_isglobal")]
        public bool? apx_IsGlobal
        {
            // Nullable, so a record without the flag gives null, which callers can tell apart from
            // an explicit false.
            get { return GetAttributeValue<bool?>("apx_isglobal"); }
        }

        [AttributeLogicalName("apx_licensekey")]
        public string apx_licensekey
        {
            get { return GetAttributeValue<string>("apx_licensekey"); }
            // The setter writes into the same attribute collection that the getter reads, so a
            // value set here is read back unchanged.
            set { SetAttributeValue("apx_licensekey", value); }
        }

        [AttributeLogicalName("apx_licensetype")]
        public OptionSetValue apx_LicenseType
        {
            // The raw option set is kept; a configuration without a licence type gives null here,
            // and the number is not converted in this class.
            get { return GetAttributeValue<OptionSetValue>("apx_licensetype"); }
            set { SetAttributeValue("apx_licensetype", value); }
        }

        [AttributeLogicalName("apx_companyname")]
        public string apx_CompanyName
        {
            get { return GetAttributeValue<string>("apx_companyname"); }
            set { SetAttributeValue("apx_companyname", value); }
        }

        [AttributeLogicalName("apx_number_of_users")]
        public int? apx_number_of_users
        {
            // Nullable, so an unset user count gives null rather than zero.
            get { return GetAttributeValue<int?>("apx_number_of_users"); }
            set { SetAttributeValue("apx_number_of_users", value); }
        }

        [AttributeLogicalName("apx_license_activation_date")]
        public string apx_license_activation_date
        {
            // Dates stay as text and are never parsed here, so whatever format is stored passes
            // through unchanged.
            get { return GetAttributeValue<string>("apx_license_activation_date"); }
            set { SetAttributeValue("apx_license_activation_date", value); }
        }

        [AttributeLogicalName("apx_license_expiration_date")]
        public string apx_license_expiration_date
        {
            get { return GetAttributeValue<string>("apx_license_expiration_date"); }
            set { SetAttributeValue("apx_license_expiration_date", value); }
        }

        [AttributeLogicalName("apx_service_expiration_date")]
        public string apx_service_expiration_date
        {
            get { return GetAttributeValue<string>("apx_service_expiration_date"); }
            set { SetAttributeValue("apx_service_expiration_date", value); }
        }
    }

    /// <summary>
    /// An organization user; active users are returned to the planner.
    /// </summary>
    [EntityLogicalName("systemuser")]
    public partial class SystemUser : Entity
    {
        public const string EntityLogicalName = "systemuser";

        public SystemUser() : base(EntityLogicalName)
        {
        }

        /// <summary>
        /// The override only forwards to base.Id; the attribute maps Id to the systemuserid column,
        /// so queries on Id target that column.
        /// </summary>
        [AttributeLogicalName("systemuserid")]
        public override Guid Id
        {
            get { return base.Id; }
            set { base.Id = value; }
        }

        [AttributeLogicalName("fullname")]
        public string FullName
        {
            get { return GetAttributeValue<string>("fullname"); }
        }

        [AttributeLogicalName("isdisabled")]
        public bool? IsDisabled
        {
            // Nullable, so a user record without the flag gives null, and a test against false
            // skips it.
            get { return GetAttributeValue<bool?>("isdisabled"); }
        }
    }

    /// <summary>
    /// A facility or piece of equipment that the planner schedules.
    /// </summary>
    [EntityLogicalName("equipment")]
    public partial class Equipment : Entity
    {
        public const string EntityLogicalName = "equipment";

        public Equipment() : base(EntityLogicalName)
        {
        }

        /// <summary>
        /// Like SystemUser.Id, this maps Id to the equipmentid column without changing how the
        /// value is stored.
        /// </summary>
        [AttributeLogicalName("equipmentid")]
        public override Guid Id
        {
            get { return base.Id; }
            set { base.Id = value; }
        }

        [AttributeLogicalName("name")]
        public string Name
        {
            get { return GetAttributeValue<string>("name"); }
        }

        [AttributeLogicalName("isdisabled")]
        public bool? IsDisabled
        {
            get { return GetAttributeValue<bool?>("isdisabled"); }
        }
    }

    /// <summary>
    /// An installed solution; the planner's version carries its release date.
    /// </summary>
    [EntityLogicalName("solution")]
    public partial class Solution : Entity
    {
        public const string EntityLogicalName = "solution";

        public Solution() : base(EntityLogicalName)
        {
        }

        [AttributeLogicalName("uniquename")]
        public string UniqueName
        {
            get { return GetAttributeValue<string>("uniquename"); }
        }

        [AttributeLogicalName("version")]
        public string Version
        {
            // Returned as stored text, with no parsing of its parts.
            get { return GetAttributeValue<string>("version"); }
        }
    }
}
