using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorYes : Operator
{
    public OperatorYes()
        : base()
    {
        _name = "is yes";
        _notName = "is no";
        _maximumNumberOfValues = 0;
        WorksWith.Clear();
        WorksWith.Add(typeof(bool));
    }
}
