using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorBlank : Operator
{
    public object? BlankValue
    {
        get;
        set;
    }

    public OperatorBlank() : base()
    {
        _name = "is blank";
        _notName = "is not blank";
        _maximumNumberOfValues = 0;
        BlankValue = null;
    }
}
