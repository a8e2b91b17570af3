using System;

namespace CyroNix.Utility
{
    public static class TimeConverter
    {
        /// <summary>
        /// Formats a duration as mm:ss, or hh:mm:ss when includeHours is set (long timers such as
        /// cooldowns); negative durations show as zero.
        /// </summary>
        public static string ConvertSeconds(float seconds, bool includeHours = false)
        {
            int totalSeconds = Math.Max(0, (int)Math.Ceiling(seconds));
            int hours = totalSeconds / 3600;
            int minutes = includeHours ? (totalSeconds % 3600) / 60 : totalSeconds / 60;
            int secs = totalSeconds % 60;

            if (includeHours)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
            }
            return string.Format("{0:00}:{1:00}", minutes, secs);
        }
    }
}
