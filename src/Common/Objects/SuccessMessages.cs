/*
 * Persian confirmation texts for add, update, delete and generic success, held as compile-time
 * constants.
 */
namespace SharedKernel.Common.Objects
{
    public static class SuccessMessages
    {
        public const string Add = "با موفقیت اضافه شد";
        public const string Update = "با موفقیت ویرایش شد";
        public const string Delete = "با موفقیت حذف شد";
        public const string Success = "با موفقیت انجام شد";
    }
}
