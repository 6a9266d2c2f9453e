using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorOneOf : Operator
{
    public OperatorOneOf() : base()
    {
        _name = "is one of";
        _notName = "is not one of";
        _maximumNumberOfValues = 500;
    }
}
