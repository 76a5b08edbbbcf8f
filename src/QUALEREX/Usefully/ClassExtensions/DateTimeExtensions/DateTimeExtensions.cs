/*
 * Reports whether a DateTime lies strictly between two bounds: a value equal to either bound gives
 * false, and so does any value when start is later than end.
 */
using System;

namespace QUALEREX.Usefully.ClassExtensions.DateTimeExtensions
{
    public static class DateTimeExtensions
    {
        // start < self < endの判定
        public static bool IsBetween(this DateTime self, DateTime start, DateTime end)
        {
            if (self <= start)
            {
                return false;
            }
            if (end <= self)
            {
                return false;

            }
            return true;

        }
    }

}
