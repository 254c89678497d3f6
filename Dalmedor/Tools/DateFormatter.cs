using System;

namespace Dalmedor.Tools
{
    public class DateFormatter
    {
        /// <summary>
        /// Appends the year to a format only when the date is not in the current year and the
        /// format has no year.
        /// </summary>
        public static string AddYearIfDifferent(string format, DateTime date)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                // An empty or whitespace format falls back to the culture's short date.
                return date.ToShortDateString();
            }

            if (date.Year != DateTime.Today.Year && !format.Contains("y"))
            {
                // The year is only added when the format holds a month part ("M"); "-" separated
                // formats get "-yyyy", others " yyyy".
                if (format.Contains("M"))
                {
                    format += (format.Contains("-") ? "-" : " ") + "yyyy";
                }
            }

            return string.Format($"{{0:{format}}}", date);
        }
		  
		// Format date text as short as possible, depending on start and end date + current year
        public static string GetFullDateAsShortAsPossible(DateTime startDate, DateTime endDate)
        {
            // Don't include month in first part of value if it's equal to second part
            var start = $"{startDate:ddd. %d}";

            // The end part always gets its month, and the year when needed; e.g. "ma. 29 apr t/m
            // zo. 5 mei 2025" outside the current year.
            var end = $"{endDate:ddd. %d}";

            // Add month in first part of value if it's different from second
            if (startDate.Month != endDate.Month)
            {
                start += $" {startDate:MMMM}";
            }

            end += $" {endDate:MMMM}";

            // Add year in second part of value if any are different than current year
            if (DateTime.Today.Year != endDate.Year || startDate.Year != endDate.Year)
            {
                end += $" {endDate.Year}";
            }

            return $"{start} t/m {end}";
        }
    }
}
