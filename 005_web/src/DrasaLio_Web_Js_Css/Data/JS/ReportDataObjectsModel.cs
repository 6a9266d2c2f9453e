using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
	/// <summary>
	/// The data objects of a report as the report editor edits it: the tables it may use, the joins and the SQL statements its fields lead to.
	/// </summary>
	public class ReportDataObjectsModel
	{
		public ReportDataObjectsModel()
		{
			Tables = new List<Guid>();
			CustomJoins = new List<CustomJoinModel>();
			SQLStatements = new List<CustomSQLStatementModel>();
		}

		public ReportDataObjectsModel(IReport report, IDataEngine dataEngine, ITableCollection tables) : this()
		{
			Tables = tables.GetTablesInDataGroup(report.DataGroup, true, true).Select(x => x.ID).ToList();

			if (!report.Passthrough)
			{
				foreach (var join in dataEngine.GetJoinsForReport(report))
				{
					var custom = report.CustomJoins.FirstOrDefault(x => x.Join != null && x.Join.ID == join.ID) ?? new CustomJoin(join);
					CustomJoins.Add(new CustomJoinModel(custom));
				}
			}

			foreach (var statement in dataEngine.GetNativeSQLStatementsForReport(report))
			{
				var custom = report.SQLStatements.FirstOrDefault(x => x.Table != null && statement.Table != null && x.Table.ID == statement.Table.ID);
				SQLStatements.Add(new CustomSQLStatementModel(custom ?? statement));
			}

			//The join statement is kept at the report level and shown as the statement of no table
			if (!report.Passthrough)
			{
				var joinStatement = dataEngine.GetJoinSQLStatementForReport(report);
				if (!string.IsNullOrEmpty(joinStatement))
				{
					SQLStatements.Add(new CustomSQLStatementModel(new TableSQLStatement() { SQLStatement = joinStatement }));
				}
			}
		}

		/// <summary>
		/// The IDs of the reportable tables of the report's data group (all reportable tables when it has none)
		/// </summary>
		public List<Guid> Tables { get; set; }

		/// <summary>
		/// The joins between the report's tables, with the report's own settings where it overrides them
		/// </summary>
		public List<CustomJoinModel> CustomJoins { get; set; }

		/// <summary>
		/// The SQL statement for each table of the report, then the join statement
		/// </summary>
		public List<CustomSQLStatementModel> SQLStatements { get; set; }
	}
}
