namespace DrasaLio.SQLServices
{
	public class Identifier : IExpression
	{
		public bool Bracketed { get; set; }
		public OperatorType UnaryOperator { get; set; }
		public OperatorType Operator { get; set; }
		public bool Delimited { get; set; }
		public char? BeginDelimiter { get; set; }
		public char? EndDelimiter { get; set; }
		public string Name { get; set; }

		public string DelimitedName
		{
			get
			{
				if (!Delimited)
				{
					return Name;
				}
				return string.Concat(BeginDelimiter, Name, EndDelimiter);
			}
		}

		public Identifier() {}

		public Identifier(string name, bool delimited)
		{
			if (!delimited)
			{
				Name = name;
				BeginDelimiter = null;
				EndDelimiter = null;
				Delimited = false;
				return;
			}
			Name = name.Substring(1, name.Length - 2);
			BeginDelimiter = name[0];
			EndDelimiter = name[name.Length - 1];
			Delimited = true;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
