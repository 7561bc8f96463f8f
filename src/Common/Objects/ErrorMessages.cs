/*
 * Holds Persian user-facing error texts as compile-time constants, plus a second-namespace class
 * of time spans counted in seconds.
 */
namespace SharedKernel.Common.Objects
{
    public static class ErrorMessages
    {
        public const string NON_EMPTY_BODY = "ورودی درخواست نباید خالی باشد";
        public const string NOT_FOUND = "یافت نشد";
        public const string REGISTER_ERROR = "خطا در ثبت اطلاعات";
        public const string UPDATE_ERROR = "خطا در آپدیت اطلاعات";
        public const string RESET_PASSWORD_ERROR = "خطا در آپدیت رمز عبور";
        public const string INTERNAL_SERVER_ERROR = "خطا در سیستم";
        public const string SERVICE_UNAVAILABLE = "سرویس در دسترس نیست";
        public const string IDENTITY_NOT_VALID_OTP = "کد وارد شده صحیح نیست.";
        public const string IDENTITY_INVALID_TOKEN = "توکن دسترسی معتبر نیست.";
        public const string VIDEOGALLERY_DUPLICATE_COVER = "هر ویدیو می تواند فقط یک کاور داشته باشد";
        public const string PERSONGALLERY_DUPLICATE_AVATAR = "هر شخص می تواند فقط یک آواتار داشته باشد";
        public const string MANAGER_PASSWORD_MISMATCH = "رمز عبور فعلی کاربر صحیح نیست";
        public const string EVENT_STARTDATE_LESS_THAN_NOW = "زمان برگزاری رویداد باید بزرگتر از زمان جاری باشد";
        public const string EVENT_DUPLICATE_OWNER = "هر رویداد فقط می تواند یک میزبان داشته باشد";
        public const string EVENT_UPDATE_STARTTIME_INVALID = "در فاصله 24 ساعت مانده به شروع رویداد امکان تغییر اطلاعات رویداد وجود ندارد";
        public const string PERSIANSPEECH_LOGIN = "خطا در ورود به سرویس PersianSpeech";
        public const string PERSIANSPEECH_SENDFILE = "خطا در ارسال فایل به PersianSpeech";
        public const string PERSIANSPEECH_GET_RESULT = "خطا در دریافت فایل از PersianSpeech";
    }
}

namespace SharedKernel.Common
{
    /// <summary>
    /// Each constant builds on the next smaller unit, starting from Second = 1: Minute = 60, Hour =
    /// 3,600, Day = 86,400, Week = 604,800 and Month = 2,592,000. Declaration order does not matter
    /// for constants.
    /// </summary>
    public static class TimeConstants
    {
        /// <summary>
        /// Month is a fixed 30 days, not a calendar month. An int constant overflows beyond about
        /// 828 months (2,147,483,647 / 2,592,000), and the compiler rejects that overflow in a
        /// constant expression.
        /// </summary>
        public const int Month = Day * 30;
        public const int Week = Day * 7;
        public const int Day = Hour * 24;
        public const int Hour = Minute * 60;
        public const int Minute = Second * 60;
        public const int Second = 1;
    }

}
