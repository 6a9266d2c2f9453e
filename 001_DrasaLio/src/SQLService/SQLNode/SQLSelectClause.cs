using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public class SelectClause : ISQLElement
	{
		public SelectModifierType SelectModifier { get; set; }

		public TopClause Top { get; set; }

		public List<IExpression> SelectList { get; set; }

		public SelectClause()
		{
			SelectList = new List<IExpression>();
		}

		internal SelectClause(TopClause top, SelectModifierType selmod, List<IExpression> sellist)
		{
			Top = top;
			SelectModifier = selmod;
			SelectList = sellist;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
