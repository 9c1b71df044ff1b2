// Does the CRM workflow host's part for ResourceProxy and prints its Response. Run as:
// dotnet run --project example -- <records.json> <user id> <organization id>
using System;
using System.Activities;
using ApexPlanner.Workflow;
using CrmServer;

var service = OrganizationService.Load(args[0]);
service.EnableProxyTypes(typeof(ResourceProxy).Assembly);

var invoker = new WorkflowInvoker(new ResourceProxy());
invoker.Extensions.Add(new TracingService());
invoker.Extensions.Add(new WorkflowContext { UserId = Guid.Parse(args[1]), InitiatingUserId = Guid.Parse(args[1]), OrganizationId = Guid.Parse(args[2]) });
invoker.Extensions.Add(service);

Console.WriteLine(invoker.Invoke()["Response"]);
