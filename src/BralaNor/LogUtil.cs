using UnityEngine;

namespace BralaNor
{
    public class LogUtil
    {
        /// <summary>
        /// LOG 是否开启
        /// </summary>
        public static bool LOG_PRINT = false;

        /// <summary>
        /// LOG
        /// </summary>
        /// <param name="message"></param>
        public static void Log(object message)
        {
            // LOG_PRINT starts false, so all three methods print nothing until it is set, although
            // callers still build their messages.
            if (LOG_PRINT)
            {
                Debug.Log(DateUtil.LogTimeStr() + message);
            }
        }
        /// <summary>
        /// LOG ERROR
        /// </summary>
        /// <param name="message"></param>
        public static void LogError(object message)
        {
            if (LOG_PRINT)
            {
                Debug.LogError(DateUtil.LogTimeStr() + message);
            }
        }

        /// <summary>
        /// LOG WARNING
        /// </summary>
        /// <param name="message"></param>
        public static void LogWarning(object message)
        {
            if (LOG_PRINT)
            {
                Debug.LogWarning(DateUtil.LogTimeStr() + message);
            }
        }
    }
}
