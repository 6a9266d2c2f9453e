using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public class GenericFunction : IExpression
	{
		public bool Bracketed { get; set; }

		public OperatorType UnaryOperator { get; set; }

		public OperatorType Operator { get; set; }

		public string FunctionName { get; set; }

		public List<ISQLElement> Arguments { get; set; }

		public GenericFunction()
		{
			Arguments = new List<ISQLElement>();
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
