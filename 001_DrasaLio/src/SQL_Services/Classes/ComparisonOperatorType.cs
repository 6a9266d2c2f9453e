using System;

namespace DrasaLio.SQLServices
{
    public sealed class ComparisonOperatorType
    {
        private readonly String _name;
        private readonly int _value;

        private ComparisonOperatorType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _equal = "=";


        private const String _notequal1 = "!=";
        private const String _notequal2 = "<>";

        private const String _lessthanorequal = "<=";
        private const String _lessthan = "<";
        private const String _greaterthanorequal = ">=";
        private const String _greaterthan = ">";

        private const String _like = "LIKE";


        public static readonly ComparisonOperatorType EQUAL = new ComparisonOperatorType(1, "=");
        public static readonly ComparisonOperatorType NOTEQUAL = new ComparisonOperatorType(2, "<>");


        public static readonly ComparisonOperatorType LESSTHANOREQUAL = new ComparisonOperatorType(3,    "<=");
        public static readonly ComparisonOperatorType LESSTHAN = new ComparisonOperatorType(4,           "<");
        public static readonly ComparisonOperatorType GREATERTHANOREQUAL = new ComparisonOperatorType(5, ">=");
        public static readonly ComparisonOperatorType GREATERTHAN = new ComparisonOperatorType(6,        ">");


        public static readonly ComparisonOperatorType LIKE = new ComparisonOperatorType(7, "LIKE");


        public static ComparisonOperatorType FromString(String comparisonOperatortoken)
        {
            switch (comparisonOperatortoken.ToUpper())
            {
                case _equal: 
                    return ComparisonOperatorType.EQUAL;

                case _notequal1:
                case _notequal2:
                    return ComparisonOperatorType.NOTEQUAL;


                case _lessthanorequal:
                    return ComparisonOperatorType.LESSTHANOREQUAL;

                case _lessthan:
                    return ComparisonOperatorType.LESSTHAN;

                case _greaterthanorequal:
                    return ComparisonOperatorType.GREATERTHANOREQUAL;

                case _greaterthan:
                     return ComparisonOperatorType.GREATERTHAN;


                case _like:
                    return ComparisonOperatorType.LIKE;


                default:
                    return null;
            }
        }
    }
}
