namespace DrasaLio.Web;

using DrasaLio.Filtering;

/// <summary>
/// A filter operator for the filter editor
/// </summary>
public class OperatorModel
{
    public OperatorModel(IOperator op)
    {
        Name = op.Name;
        DisplayName = op.DisplayName;
        HasNotVersion = op.HasNotVersion;
        MaximumNumberOfValues = op.MaximumNumberOfValues;
    }

    public string Name { get; set; }
    public string DisplayName { get; set; }
    public bool HasNotVersion { get; set; }
    public int MaximumNumberOfValues { get; set; }
}
