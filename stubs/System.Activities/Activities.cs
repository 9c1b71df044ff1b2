// Stand-in for the workflow runtime (WF4, System.Activities) of the CRM host, which neither .NET nor
// Mono has: only the members that the planner's activity and the host that runs it call.
using System.Collections.Generic;
using System.Linq;

namespace System.Activities
{
    /// <summary>
    /// An activity whose work is done by <see cref="Execute"/>.
    /// </summary>
    public abstract class CodeActivity
    {
        protected abstract void Execute(CodeActivityContext context);

        internal void Run(CodeActivityContext context)
        {
            Execute(context);
        }
    }

    /// <summary>
    /// The host's extensions and the values of the output arguments of one run.
    /// </summary>
    public class CodeActivityContext
    {
        private readonly IEnumerable<object> _extensions;

        internal CodeActivityContext(IEnumerable<object> extensions)
        {
            _extensions = extensions;
        }

        internal Dictionary<object, object> Values { get; } = new Dictionary<object, object>();

        public T GetExtension<T>()
        {
            return _extensions.OfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// An output argument; its value lives in the context of the run that set it.
    /// </summary>
    public class OutArgument<T>
    {
        public void Set(CodeActivityContext context, T value)
        {
            context.Values[this] = value;
        }
    }

    /// <summary>
    /// Runs one activity with the extensions added to it and returns its outputs by property name.
    /// </summary>
    public class WorkflowInvoker
    {
        private readonly CodeActivity _activity;

        public WorkflowInvoker(CodeActivity activity)
        {
            _activity = activity;
        }

        public ICollection<object> Extensions { get; } = new List<object>();

        public IDictionary<string, object> Invoke()
        {
            var context = new CodeActivityContext(Extensions);
            var outputs = _activity.GetType().GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(OutArgument<>))
                .ToList();

            foreach (var output in outputs.Where(p => p.GetValue(_activity) == null))
            {
                output.SetValue(_activity, Activator.CreateInstance(output.PropertyType));
            }

            _activity.Run(context);

            return outputs.ToDictionary(p => p.Name, p => context.Values.TryGetValue(p.GetValue(_activity), out var value) ? value : null);
        }
    }
}
