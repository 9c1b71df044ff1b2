using System;
using System.Runtime.Serialization;

namespace ApexPlanner.Workflow.Models
{
    /// <summary>
    /// Id and name of an active user returned to the planner.
    /// </summary>
    [DataContract]
    public class PlannerUser
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
