using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorLess : Operator
{
    public OperatorLess()
        : base()
    {
        _name = "less than";
        _hasNotVersion = false;
    }
}
