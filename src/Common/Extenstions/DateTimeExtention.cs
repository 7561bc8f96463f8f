/*
 * Static helpers that give the current time in UTC and in Asia/Tehran local time.
 */
namespace SharedKernel.Common.Extenstions
{
    public static class DateTimeExtention
    {
        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Iran's local time (time zone Asia/Tehran).
        /// </summary>
        public static DateTime IranNow()
        {
            // The zone is looked up on every call. It throws TimeZoneNotFoundException on a host
            // that has no zone with this id.
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Tehran"));
        }
    }
}
