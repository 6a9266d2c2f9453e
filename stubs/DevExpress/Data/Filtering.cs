// Stand-in for DevExpress.Data.Filtering (ICustomFunctionOperator, CriteriaOperator.RegisterCustomFunction):
// keeps the custom functions that report expressions may call.
namespace DevExpress.Data.Filtering
{
	public interface ICustomFunctionOperator
	{
		string Name { get; }
		object Evaluate(params object[] operands);
		Type ResultType(params Type[] operands);
	}

	public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
	{
		string Format(Type providerType, params string[] operands);
	}

	public abstract class CriteriaOperator
	{
		private static readonly Dictionary<string, ICustomFunctionOperator> _functions = new Dictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterCustomFunction(ICustomFunctionOperator function) { lock (_functions) _functions[function.Name] = function; }
		public static void RegisterCustomFunctions(IEnumerable<ICustomFunctionOperator> functions) { foreach (var f in functions) RegisterCustomFunction(f); }
		public static bool UnregisterCustomFunction(string name) { lock (_functions) return _functions.Remove(name); }
		public static bool UnregisterCustomFunction(ICustomFunctionOperator function) => UnregisterCustomFunction(function.Name);
		public static ICustomFunctionOperator GetCustomFunction(string name)
		{
			lock (_functions)
				return _functions.TryGetValue(name, out var f) ? f : null;
		}
		public static int GetCustomFunctionCount() { lock (_functions) return _functions.Count; }
	}
}
