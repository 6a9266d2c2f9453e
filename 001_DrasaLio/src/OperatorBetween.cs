using DrasaLio.Localization;

namespace DrasaLio.Filtering
{
    public class OperatorBetween : Operator
    {
        public OperatorBetween()
        {
            _name = "is between";
            _notName = "is not between";
            _maximumNumberOfValues = 2;
        }
    }
}
