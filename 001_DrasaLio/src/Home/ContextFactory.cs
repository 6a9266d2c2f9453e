using System.Globalization;
using DrasaLio.Plugins;
using Flee.PublicTypes;

namespace DrasaLio.ExpressionEvaluator
{
	/// <summary>
	/// Makes the Flee expression contexts that formulas are compiled in: each imports the functions
	/// that the plugin repository's UDF handler has collected (the built-in DrasaLio.Functions and the
	/// static classes of the Functions folder) and any type added here.
	/// </summary>
	public class ContextFactory : IContextFactory
	{
		private readonly List<Type> _types = new List<Type>();

		public ContextFactory(IPluginRepository plugins)
		{
			Culture = CultureInfo.InvariantCulture;
			if (plugins != null && plugins.UDF != null)
			{
				foreach (var functionType in plugins.UDF.FunctionTypes)
				{
					AddType(functionType.FunctionType);
				}
			}
			else
			{
				AddType(typeof(Functions));
			}
		}

		public CultureInfo Culture { get; set; }

		public void AddType(Type type)
		{
			if (!_types.Contains(type))
			{
				_types.Add(type);
			}
		}

		public ExpressionContext GetContext()
		{
			return Initialize(new ExpressionContext());
		}

		public ExpressionContext GetContext(object owner)
		{
			return Initialize(new ExpressionContext(owner));
		}

		private ExpressionContext Initialize(ExpressionContext context)
		{
			context.Options.ParseCulture = Culture;
			foreach (var type in _types)
			{
				context.Imports.AddType(type);
			}
			return context;
		}
	}
}
