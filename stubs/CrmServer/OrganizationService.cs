// Stand-in for the CRM organization service: the organization's records in memory, answering the
// queries that the LINQ provider of OrganizationServiceContext sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmServer
{
    public class OrganizationService : IOrganizationService, IOrganizationServiceFactory
    {
        private Dictionary<string, Type> _proxyTypes;

        /// <summary>
        /// The organization's records, as plain entities.
        /// </summary>
        public List<Entity> Records { get; } = new List<Entity>();

        /// <summary>
        /// Reads records from a JSON array of { "LogicalName", "Id", "Attributes": { name: value } }.
        /// </summary>
        public static OrganizationService Load(string path)
        {
            var service = new OrganizationService();
            using (var reader = new JsonTextReader(File.OpenText(path)) { DateParseHandling = DateParseHandling.None })
            {
                foreach (var record in JArray.Load(reader))
                {
                    var entity = new Entity((string)record["LogicalName"], (Guid)record["Id"]);
                    foreach (var attribute in (JObject)record["Attributes"])
                    {
                        entity[attribute.Key] = ToValue(attribute.Value);
                    }
                    service.Records.Add(entity);
                }
            }
            return service;
        }

        /// <summary>
        /// Records are returned as the early-bound classes of this assembly.
        /// </summary>
        public void EnableProxyTypes(Assembly assembly)
        {
            _proxyTypes = assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<EntityLogicalNameAttribute>() != null)
                .ToDictionary(t => t.GetCustomAttribute<EntityLogicalNameAttribute>().LogicalName);
        }

        public IOrganizationService CreateOrganizationService(Guid? userId)
        {
            // The user id is ignored and this same service is returned, so every caller sees all
            // records, unlike the CRM factory, whose service acts as the given user.
            return this;
        }

        public OrganizationResponse Execute(OrganizationRequest request)
        {
            // Only a RetrieveMultipleRequest carrying a QueryExpression is handled, and only its
            // top-level conditions; its columns, ordering, nested filters and links are ignored,
            // unlike the CRM service.
            var query = (QueryExpression)((RetrieveMultipleRequest)request).Query;
            var entities = Records
                .Where(r => r.LogicalName == query.EntityName && query.Criteria.Conditions.All(c => Meets(r, c)))
                .Select(ToProxy)
                .ToList();
            var response = new RetrieveMultipleResponse();
            response.Results["EntityCollection"] = new EntityCollection(entities) { EntityName = query.EntityName };
            return response;
        }

        public Guid Create(Entity entity) => throw new NotSupportedException();

        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet) => throw new NotSupportedException();

        public void Update(Entity entity) => throw new NotSupportedException();

        public void Delete(string entityName, Guid id) => throw new NotSupportedException();

        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) => throw new NotSupportedException();

        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) => throw new NotSupportedException();

        public EntityCollection RetrieveMultiple(QueryBase query) => throw new NotSupportedException();

        private static object ToValue(JToken token)
        {
            if (token is JObject value)
            {
                return value["LogicalName"] != null ? new EntityReference((string)value["LogicalName"], (Guid)value["Id"]) : (object)new OptionSetValue((int)value["Value"]);
            }
            return token.Type == JTokenType.Integer ? (int)token : ((JValue)token).Value;
        }

        private static object Plain(object value)
        {
            return value is OptionSetValue option ? option.Value : value is EntityReference reference ? reference.Id : value;
        }

        private static bool Meets(Entity record, ConditionExpression condition)
        {
            record.Attributes.TryGetValue(condition.AttributeName, out var value);
            switch (condition.Operator)
            {
                case ConditionOperator.Equal:
                    return Equals(Plain(value), Plain(condition.Values[0]));
                case ConditionOperator.Like:
                    var pattern = "^" + Regex.Escape((string)condition.Values[0]).Replace("%", ".*") + "$";
                    return value is string text && Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
                default:
                    throw new NotSupportedException(condition.Operator.ToString());
            }
        }

        private Entity ToProxy(Entity record)
        {
            // If EnableProxyTypes was never called, this throws, where the CRM service returns
            // plain entities.
            var entity = (Entity)Activator.CreateInstance(_proxyTypes[record.LogicalName]);
            entity.Id = record.Id;
            entity.Attributes.AddRange(record.Attributes);
            return entity;
        }
    }
}
