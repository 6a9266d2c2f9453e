namespace DrasaLio.ReportEngine;

public class LabelFieldCollection : ReportFieldCollection<LabelField>
{
    public LabelFieldCollection()
    {
    }
}
