// Stand-in for the maker's TS.Common helpers: a time as local "yyyy-MM-dd HH:mm:ss" text.
using System;
using System.Globalization;

namespace TS.Common.Helper
{
    public static class TimeHelper
    {
        public static string ToStr(this DateTime time)
        {
            if (time.Kind == DateTimeKind.Utc)
            {
                time = time.ToLocalTime();
            }
            return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
