namespace DrasaLio.ReportEngine;

public class ChartFieldCollection : ReportFieldCollection<ChartField>
{
    internal string Area;
}
