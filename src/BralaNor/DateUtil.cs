/*
 * Time helpers: a UTC Unix stamp in milliseconds, used in file names, and a local-time prefix for
 * log lines.
 */
using System;

namespace BralaNor
{
    public class DateUtil
    {
        // 1970-01-01 UTC 起的毫秒数
        public static long TimeStamp13()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        // Log 行首的时间
        public static string LogTimeStr()
        {
            return DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss.fff] ");
        }
    }
}
