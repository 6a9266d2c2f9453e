using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorLessEqual : Operator
{
    public OperatorLessEqual()
        : base()
    {
        _name = "less than or equal";
        _hasNotVersion = false;
    }
}
