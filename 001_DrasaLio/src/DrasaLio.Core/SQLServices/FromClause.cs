using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
    public class FromClause : ISQLElement
    {
        public List<TableSource> TableSources { get; set; }

        public FromClause()
        {
            this.TableSources = new List<TableSource>();
        }

        public void Accept(SQLStatementVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
