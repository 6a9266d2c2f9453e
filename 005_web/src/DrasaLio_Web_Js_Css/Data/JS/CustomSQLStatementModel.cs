using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    /// <summary>
    /// Provides a simplified model for serializing and deserializing a report's custom SQL statement for a table.
    /// </summary>
    public class CustomSQLStatementModel : WrapperBase<ITableSQLStatement>
    {
        public CustomSQLStatementModel()
        {
        }

        public CustomSQLStatementModel(ITableSQLStatement underlyingmodel) : base(underlyingmodel)
        {
            this.ID = underlyingmodel.Table?.ID ?? Guid.Empty;
        }

        /// <summary>
        /// The ID of the table the statement is for (Guid.Empty for the report's join statement)
        /// </summary>
        public Guid ID { get; set; }

        public string SQLStatement { get; set; }
    }
}
