using System;

namespace Common.Helpers
{
    public static class DateHelper
    {
        /// <summary>The days of the week, named as the timetable's weekday columns.</summary>
        public enum Day
        {
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday,
            Sunday
        }

        public static Day GetDayOfWeek(DateTime date)
        {
            // DayOfWeek counts from Sunday = 0, Day from Monday = 0.
            return (Day)(((int)date.DayOfWeek + 6) % 7);
        }

        public static bool IsWeekend(DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
        }

        /// <summary>
        /// The public holidays of the Netherlands: New Year, Easter, the Queen's birthday,
        /// Ascension, Whitsun and Christmas.
        /// </summary>
        public static bool IsHoliday(DateTime date)
        {
            DateTime day = date.Date;
            if ((day.Month == 1 && day.Day == 1) || (day.Month == 4 && day.Day == 30) ||
                (day.Month == 12 && (day.Day == 25 || day.Day == 26)))
                return true;
            int sinceEaster = (day - EasterSunday(day.Year)).Days;
            return sinceEaster == 0 || sinceEaster == 1 || sinceEaster == 39 || sinceEaster == 49 || sinceEaster == 50;
        }

        /// <summary>Easter Sunday in the Gregorian calendar (the anonymous Gregorian algorithm).</summary>
        private static DateTime EasterSunday(int year)
        {
            int a = year % 19, b = year / 100, c = year % 100;
            int d = b / 4, e = b % 4, f = (b + 8) / 25, g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            int month = (h + l - 7 * m + 114) / 31;
            int dayOfMonth = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, dayOfMonth);
        }

        /// <summary>Date and time, e.g. "Wed 14-07-1965 12:00".</summary>
        public static string Format(DateTime date)
        {
            return date.ToString("ddd dd-MM-yyyy HH:mm");
        }

        /// <summary>The date alone, e.g. "14-07-1965".</summary>
        public static string FormatDate(DateTime date)
        {
            return date.ToString("dd-MM-yyyy");
        }

        /// <summary>The time of day, e.g. "12:00:16".</summary>
        public static string FormatTime(DateTime date)
        {
            return date.ToString("HH:mm:ss");
        }
    }
}
