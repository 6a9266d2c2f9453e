using System;

namespace DrasaLio.Library
{
    public static class DateFunctions
    {
        /// <summary>
        /// Sets the datetime to the end of the day
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static DateTime SetMaxTime(this DateTime datetime)
        {
            return new DateTime(datetime.Year, datetime.Month, datetime.Day, 23, 59, 59);
        }

        /// <summary>
        /// Sets the datetime to the beginning of the day
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static DateTime SetMinTime(this DateTime datetime)
        {
            return new DateTime(datetime.Year, datetime.Month, datetime.Day, 0, 0, 0);
        }

        public static DateTime StripMilliseconds(this DateTime dateTime)

        {

            return dateTime.AddTicks(-(dateTime.Ticks % TimeSpan.TicksPerSecond));

        }


        /// <summary>
        /// Create a timespan based on the given hour and min
        /// </summary>
        /// <param name="hours"></param>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static TimeSpan CreateTimeSpanFromHoursMinutes(int hours, int minutes)
        {
            return TimeSpan.FromMinutes((hours * 60) + minutes);
        }

        /// <summary>
        /// Convert a gregorian date to julian
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static Int32 ToJulianDate(this DateTime date)
        {
            int jdate = (int)Math.Ceiling(date.ToOADate() + 2415018.50000);
            return (jdate);
        }
    }
}
