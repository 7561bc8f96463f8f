/*
 * Relative API paths, with no scheme or host, gathered in one static class as constants and
 * read-only fields.
 */
namespace SharedKernel.Common.Constants
{
    public static class Routes
    {
        /// <summary>
        /// These are const, so their values are copied into every assembly that uses them at
        /// compile time. Changing one means rebuilding those callers, unlike the static readonly
        /// fields below, which are read at run time.
        /// </summary>
        public const string SendOtp = "/api/v1/identity/authenticate/sendotp";
        public const string VerifyOtp = "/api/v1/identity/authenticate/verifyotp";

        public const string GetProfile = "/api/v1/identity/users/GetOne";
        public const string SaveProfile = "/api/v1/identity/users/Put";

        public const string GetEventList = "/api/v1/events/videoevents/getall";

        public const string CreateEvent = "/api/v1/events/videoevents/create";
        public const string VideoEvent = "/api/v1/events/videoevents";
        public const string UpdateVideoEvent = "/api/v1/events/videoevents/update";
        public const string ReRunVideoEvent = "/api/v1/events/videoevents/rerun";
        public const string ToggleNotify = "/api/v1/events/videoevents/togglenotify";
        public const string ToggleJoin = "/api/v1/events/videoevents/togglejoin";
        public const string Start = "/api/v1/events/videoevents/start";
        public const string Finish = "/api/v1/events/videoevents/finish";

        public const string Advertisement = "/api/v1/videos/advertisement/GetOne";

        public const string Comment = "/api/v1/comments";

        /// <summary>
        /// Because these are static readonly rather than const, they cannot be used where a
        /// constant expression is required, such as attribute arguments or switch cases.
        /// </summary>
        public static readonly string Slider = "/api/v1/configurations/slider/getall";
        public static readonly string ContinuePlay = "/api/v1/configurations/continueplay/getall";
        public static readonly string FeaturedVertical = "/api/v1/configurations/featuredvertical/getall";
        public static readonly string FeaturedHorizental = "/api/v1/configurations/featuredhorizental/getall";
        public static readonly string NormalVertical = "/api/v1/configurations/normalvertical/getall";
        public static readonly string NormalHorizental = "/api/v1/configurations/normalhorizental/getall";
        public static readonly string VideoDetail = "/api/v1/videos/Videos/GetVideoDetail";
        /// <summary>
        /// This path and HomeCategory end in a slash, so a value appended to them becomes the last
        /// path segment without adding a separator.
        /// </summary>
        public static readonly string VideosByGenreId = "/api/v1/videos/Videos/GetByGenreId/";
        public static readonly string HomeCategory = "/api/v1/configurations/homecategory/";


    }
}
