// Stand-in for the namespaces DevExpress.Data, DevExpress.Pdf and DevExpress.XtraRichEdit.Fields.Expression,
// which some web files import: the few types here are what those imports refer to.
namespace DevExpress.Data
{
	public enum ColumnSortOrder { None, Ascending, Descending }
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Pdf
{
	public enum PdfDocumentVersion { Pdf_1_4, Pdf_1_5, Pdf_1_7 }
}

namespace DevExpress.XtraRichEdit.Fields.Expression
{
	public enum ExpressionOperator { Plus, Minus, Multiply, Divide }
}
