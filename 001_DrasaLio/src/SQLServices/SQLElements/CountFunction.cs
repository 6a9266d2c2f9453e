	namespace DrasaLio.SQLServices;

	public class CountFunction : IExpression, ISQLElement
	{
		public bool Bracketed { get; set; }
		public OperatorType UnaryOperator { get; set; }
        public OperatorType Operator { get; set; }

		public bool HasAll { get; set; }
		public bool HasDistinct { get; set; }
		public IExpression CountExpression { get; set; }

		public CountFunction()
		{
		}

		internal CountFunction(bool hasall, bool hasdistinct, IExpression countexp)
		{
			HasAll = hasall;
			HasDistinct = hasdistinct;
			CountExpression = countexp;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
