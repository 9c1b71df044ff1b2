/*
 * Data contract holding a facility's Guid id and display name, both marked for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ApexPlanner.Workflow.Models
{
    [DataContract]
    public class PlannerFacility
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
