using System;

namespace DrasaLio.SQLServices
{
    public sealed class DateTimePartType
    {
        private readonly String _name;
        private readonly int _value;

        private DateTimePartType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _year = "YEAR";
        private const String _month = "MONTH";
        private const String _day = "DAY";
        private const String _hour = "HOUR";
        private const String _minute = "MINUTE";
        private const String _second = "SECOND";

        public static readonly DateTimePartType YEAR = new DateTimePartType(1,   "YEAR");
        public static readonly DateTimePartType MONTH = new DateTimePartType(2,  "MONTH");
        public static readonly DateTimePartType DAY = new DateTimePartType(3,    "DAY");
        public static readonly DateTimePartType HOUR = new DateTimePartType(4,   "HOUR");
        public static readonly DateTimePartType MINUTE = new DateTimePartType(5, "MINUTE");
        public static readonly DateTimePartType SECOND = new DateTimePartType(6, "SECOND");

        public static DateTimePartType FromString(String dateTimeParttoken)
        {
            switch (dateTimeParttoken.ToUpper())
            {
                case _year:
                    return DateTimePartType.YEAR;

                case _month:
                    return DateTimePartType.MONTH;

                case _day:
                    return DateTimePartType.DAY;

                case _hour:
                    return DateTimePartType.HOUR;

                case _minute:
                    return DateTimePartType.MINUTE;

                case _second:
                    return DateTimePartType.SECOND;

                default:
                    return null;
            }
        }
    }
}
