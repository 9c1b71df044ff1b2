// Stand-in for the context that the CRM workflow host hands to a workflow activity.
using System;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Workflow;

namespace CrmServer
{
    public class WorkflowContext : IWorkflowContext
    {
        public Guid UserId { get; set; }

        public Guid InitiatingUserId { get; set; }

        public Guid OrganizationId { get; set; }

        public Guid BusinessUnitId { get; set; }

        public Guid CorrelationId { get; set; }

        public int Depth { get; set; }

        /// <summary>
        /// This stays null unless set, whereas the CRM host hands the activity a filled collection.
        /// </summary>
        public ParameterCollection InputParameters { get; set; }

        public bool IsExecutingOffline { get; set; }

        public bool IsInTransaction { get; set; }

        public bool IsOfflinePlayback { get; set; }

        public int IsolationMode { get; set; }

        public string MessageName { get; set; }

        public int Mode { get; set; }

        public DateTime OperationCreatedOn { get; set; }

        public Guid OperationId { get; set; }

        public string OrganizationName { get; set; }

        public ParameterCollection OutputParameters { get; set; }

        public EntityReference OwningExtension { get; set; }

        public EntityImageCollection PostEntityImages { get; set; }

        public EntityImageCollection PreEntityImages { get; set; }

        public Guid PrimaryEntityId { get; set; }

        public string PrimaryEntityName { get; set; }

        public Guid? RequestId { get; set; }

        public string SecondaryEntityName { get; set; }

        public ParameterCollection SharedVariables { get; set; }

        public IWorkflowContext ParentContext { get; set; }

        public string StageName { get; set; }

        public int WorkflowCategory { get; set; }

        public int WorkflowMode { get; set; }
    }
}
