using System;

namespace DrasaLio.SQLServices
{
    public sealed class  LogicalOperatorType
    {
        private readonly String _name;
        private readonly int _value;

        private LogicalOperatorType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }


        public override String ToString()
        {
            return _name;
        }

        private const String _and = "AND";
        private const String _or = "OR";
        private const String _not = "NOT";

        public static readonly LogicalOperatorType AND = new LogicalOperatorType(1,"AND");
        public static readonly LogicalOperatorType OR = new LogicalOperatorType(2, "OR");
        public static readonly LogicalOperatorType NOT = new LogicalOperatorType(3, "NOT");

        public static LogicalOperatorType FromString(String logicalOperatortoken)
        {
            switch (logicalOperatortoken.ToUpper())
            {
                case _and: 
                    return LogicalOperatorType.AND;

                case _or:
                    return LogicalOperatorType.OR;

                case _not:
                    return LogicalOperatorType.NOT;

                default:
                    return null;
            }
        }
    		
    }
}
