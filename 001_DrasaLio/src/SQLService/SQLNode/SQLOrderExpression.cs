namespace DrasaLio.SQLServices
{
	public class OrderExpression : ISQLElement
	{
		public OrderType Order { get; set; }
		
		public IExpression Expression { get; set; }
		
		public OrderExpression() {}
		
		internal OrderExpression(IExpression exp, OrderType otype)
		{
			Expression = exp;
			Order = otype;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
