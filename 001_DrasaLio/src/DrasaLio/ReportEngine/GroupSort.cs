namespace DrasaLio.ReportEngine;

public class GroupSort : IGroupSort
{
    public GroupSort() : this(null, SortDirection.Ascending, SummaryTypes.Sum)
    {
    }

    public GroupSort(IReportField field) : this(field, SortDirection.Ascending, SummaryTypes.Sum)
    {
    }

    public GroupSort(IReportField field, SortDirection direction) : this(field, direction, SummaryTypes.Sum)
    {
    }

    public GroupSort(IReportField field, SortDirection direction, SummaryTypes summaryType)
    {
        Field = field;
        Direction = direction;
        SummaryType = summaryType;
    }

    public IReportField Field { get; set; }
    public SortDirection Direction { get; set; }
    public SummaryTypes SummaryType { get; set; }
}
