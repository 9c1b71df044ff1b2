// Stand-in for the CRM tracing service: each trace line goes to standard error.
using System;
using Microsoft.Xrm.Sdk;

namespace CrmServer
{
    public class TracingService : ITracingService
    {
        public void Trace(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }
    }
}
