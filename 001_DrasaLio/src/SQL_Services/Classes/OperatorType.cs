using System;

namespace DrasaLio.SQLServices
{
    public sealed class OperatorType
    {
        private readonly String _name;
        private readonly int _value;

        private OperatorType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _divide =              "/";
        private const String _multiply =            "*";
        private const String _plus =                "+";
        private const String _minus =               "-";
        private const String _mod =                 "%";
        private const String _strconcat =           "||";
        private const String _not =                 "NOT";

        private const String _equal =               "=";

        private const String _notequal1 =           "!=";
        private const String _notequal2 =           "<>";

        private const String _lessthanorequal =     "<=";
        private const String _lessthan =            "<";
        private const String _greaterthanorequal =  ">=";
        private const String _greaterthan =         ">";

        private const String _and =                 "AND";
        private const String _or =                  "OR";

        private const String _is =                  "IS";

        private const String _dot =                 ".";

        private const String _like =                "LIKE";

        public static readonly OperatorType DIVIDE =            new OperatorType(1, "/");
        public static readonly OperatorType MULTIPLY =          new OperatorType(2, "*");
        public static readonly OperatorType PLUS =              new OperatorType(3, "+");
        public static readonly OperatorType MINUS =             new OperatorType(4, "-");
        public static readonly OperatorType MOD =               new OperatorType(5, "%");
        public static readonly OperatorType STRCONCAT =         new OperatorType(6, "||");
        public static readonly OperatorType NOT =               new OperatorType(7, "NOT");

        public static readonly OperatorType EQUAL =             new OperatorType(8, "=");


        public static readonly OperatorType NOTEQUAL =          new OperatorType(9, "<>");


        public static readonly OperatorType LESSTHANOREQUAL =   new OperatorType(10, "<=");
        public static readonly OperatorType LESSTHAN =          new OperatorType(11, "<");
        public static readonly OperatorType GREATERTHANOREQUAL= new OperatorType(12, ">=");
        public static readonly OperatorType GREATERTHAN =       new OperatorType(13, ">");

        public static readonly OperatorType AND =               new OperatorType(14, "AND");
        public static readonly OperatorType OR =                new OperatorType(15, "OR");

        public static readonly OperatorType IS =                new OperatorType(16, "IS");

        public static readonly OperatorType DOT =               new OperatorType(17, ".");

        public static readonly OperatorType LIKE =              new OperatorType(18, "LIKE");

        public static OperatorType FromString(String operatortoken)
        {
            switch (operatortoken.ToUpper())
            {
                case _divide:
                    return OperatorType.DIVIDE;

                case _multiply:
                    return OperatorType.MULTIPLY;

                case _plus:
                    return OperatorType.PLUS;

                case _minus:
                    return OperatorType.MINUS;

                case _mod:
                    return OperatorType.MOD;

                case _strconcat:
                    return OperatorType.STRCONCAT;

                case _not:
                    return OperatorType.NOT;

                case _equal:
                    return OperatorType.EQUAL;

                case _notequal1:
                    return OperatorType.NOTEQUAL;
                  
                case _notequal2:
                    return OperatorType.NOTEQUAL;      
      
                case _lessthanorequal:
                    return OperatorType.LESSTHANOREQUAL;

                case _lessthan:
                    return OperatorType.LESSTHAN;

                case _greaterthanorequal:
                    return OperatorType.GREATERTHANOREQUAL;

                case _greaterthan:
                    return OperatorType.GREATERTHAN;

                case _and:
                    return OperatorType.AND;

                case _or:
                    return OperatorType.OR;

                case _is:
                    return OperatorType.IS;
                   
                case _dot:
                    return OperatorType.DOT;
                    
                case _like:
                    return OperatorType.LIKE;         

                default:
                    return null;
            }
        }
    }
}
