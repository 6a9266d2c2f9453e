// Stand-in for DevExtreme.AspNet.Mvc (not served): a JavaScript expression written into a
// widget's options as it is (a data array, a function).
namespace DevExtreme.AspNet.Mvc
{
	public class JS
	{
		public JS(string expression)
		{
			Expression = expression;
		}

		public string Expression { get; }

		public override string ToString() => Expression;
	}
}
