/*
 * Keeps a game clock aligned to a server. Sync or SyncGMT stores the offset between the server's
 * millisecond Unix timestamp and the device's UTC clock, along with the server stamp and
 * realtimeSinceStartup at that moment. Now applies the offset to DateTime.UtcNow, and after
 * SyncGMT this is server local time shifted by GmtHour, which UtcNow removes again. The extension
 * methods convert between stamps and DateTime, and the Local variants apply GmtHour. Before any
 * sync every offset is zero, so Now equals device UTC.
 */
using System;
using UnityEngine;

namespace Summoner
{
    public static class SyncTime
    {
        private static int GmtHour = 0;
        /// <summary>
        /// Seconds added to the device's UTC clock to get Now; after SyncGMT this includes GmtHour
        /// hours.
        /// </summary>
        private static double DeltaTime = 0;
        private static double ServerTime = 0;
        private static double ValidStartGameTime = 0;

        public static DateTime UtcNow
        {
            get
            {
                DateTime now = DateTime.UtcNow.AddSeconds(DeltaTime);
                return now.AddHours(-GmtHour);
            }
        }

        public static DateTime Now
        {
            get { return DateTime.UtcNow.AddSeconds(DeltaTime); }
        }

        public static DateTime UtcToday
        {
            get { return UtcNow.Date; }
        }

        public static DateTime Today
        {
            get { return Now.Date; }
        }

        public static void Sync(long time)
        {
            ValidStartGameTime = Time.realtimeSinceStartup;
            DateTime date = new DateTime(1970, 1, 1).AddMilliseconds(time);
            DeltaTime = date.Subtract(DateTime.UtcNow).TotalSeconds;
            ServerTime = time;
        }

        public static void SyncGMT(int gmtHour, long time)
        {
            GmtHour = gmtHour;
            ValidStartGameTime = Time.realtimeSinceStartup;
            // Example: gmtHour 8 and a stamp of 0 give 1970-01-01 08:00, so Now reads eight hours
            // ahead of server UTC.
            DateTime date = new DateTime(1970, 1, 1).AddMilliseconds(time).AddHours(GmtHour);
            DeltaTime = date.Subtract(DateTime.UtcNow).TotalSeconds;
            ServerTime = time;
            Debug.Log(string.Format("System time synced!\nCurrent Time {0} {1}\t Time Delta: {2}\nServerTStamp: {4} TimeStamp: {3}", 
                Now.ToLongDateString(), Now.ToLongTimeString(), (gmtHour * 3600 - (int)DeltaTime), GetSystemTimeStampUTC(), ServerTime));
        }

        public static TimeSpan GetLeftTime(long validTimeStamp)
        {
            DateTime start = new DateTime(1970, 1, 1).AddMilliseconds(validTimeStamp);
            DateTime end = UtcNow;
            // Positive while the stamp is still ahead of the synced UTC time, and negative once it
            // has passed.
            TimeSpan left = start.Subtract(end);
            return left;
        }

        public static long GetSystemTimeLong()
        {
            // Advances the server stamp by the real elapsed seconds times 1000, so it ignores
            // device clock changes made after the sync. Before any sync it returns milliseconds
            // since startup.
            return (long)(ServerTime + (Time.realtimeSinceStartup - ValidStartGameTime) * 1000);
        }

		public static long GetSystemTimeStampUTC()
        {
            TimeSpan ts = UtcNow - new DateTime(1970, 1, 1);
            return (long)ts.TotalMilliseconds;
        }

        public static long GetSystemTimeStampLocal()
        {
            TimeSpan ts = Now - new DateTime(1970, 1, 1);
            return (long)ts.TotalMilliseconds;
        }
        
        /// <summary>
        /// use local time to get date string
        /// </summary>
        /// <param name="time">time stamp in milliseconds</param>
        public static string TimeStampToLocalDateString(long time)
        {
            // Moves Now by the gap between the stamp and the current UTC stamp, which gives the
            // stamp's date in server local time.
            long delta = time - GetSystemTimeStampUTC();
            DateTime date = Now.AddMilliseconds(delta);
            return date.ToString("yyyy-MM-dd");
        }

        public static int GetDaysofCurrentMonth()
        {
            return DateTime.DaysInMonth(Now.Year, Now.Month);
        }

        public static long UTCToTimeStamp(this DateTime time)
        {
            TimeSpan ts = time - new DateTime(1970, 1, 1);
            return (long)ts.TotalMilliseconds;
        }

        public static long LocalToTimeStamp(this DateTime time)
        {
            // Subtracting an epoch shifted by GmtHour turns a server-local DateTime back into a
            // UTC stamp, the inverse of TimeStampToLocal.
            TimeSpan ts = time - new DateTime(1970, 1, 1).AddHours(GmtHour);
            return (long)ts.TotalMilliseconds;
        }

        public static DateTime TimeStampToUTC(this long _timeStamp)
        {
            var date = new DateTime(1970, 1, 1).AddMilliseconds(_timeStamp);
            return date;
        }

        public static DateTime TimeStampToLocal(this long _timeStamp)
        {
            var date = new DateTime(1970, 1, 1).AddMilliseconds(_timeStamp).AddHours(GmtHour);
            return date;
        }
    }
}
