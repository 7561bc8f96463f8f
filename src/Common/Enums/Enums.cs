/*
 * Gathers the shared enums, most with Persian display labels from DataAnnotations. A second
 * namespace block holds the gallery, page and row-layout enums. Every enum numbers its members
 * from zero in declaration order, so the first member is the default value and reordering changes
 * the number of each member.
 */
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Common.Enums
{
    public enum AppType
    {
        [Display(Name = "برنامه اصلی")]
        Ralnotia,
        [Display(Name = "برنامه جانبی")]
        Nordevio
    }
    public enum AssistantNoteType
    {
        [Display(Name = "تایید شده")]
        Confirmed,
        [Display(Name = "بررسی بیشتر")]
        NeedCheck
    }
    /// <summary>
    /// ClientType carries no display labels, so code that reads Display for it finds none.
    /// </summary>
    public enum ClientType
    {
        Mobile,
        Tv
    }
    public enum PersonLevel
    {
        [Display(Name = "سطح یک")]
        Level1
    }
    public enum PersonRole
    {
        [Display(Name = "بازیگر")]
        Actor,
        [Display(Name = "کارگردان")]
        Director,
        [Display(Name = "مدیر فیلمبرداری")]
        CameraManager,
        [Display(Name = "تدوین گر")]
        Editor,
        [Display(Name = "طراح چهره‌پردازی")]
        MakeupDesigner,
        [Display(Name = "نویسنده")]
        Writer,
        [Display(Name = "فیلم‌نامه‌نویس")]
        Scenarist,
        [Display(Name = "طراح لباس")]
        CostumeDesigner,
        [Display(Name = "آهنگساز")]
        Composer,
        [Display(Name = "تهیه‌کننده")]
        Producer,
        [Display(Name = "صداپیشه")]
        Doubler,
        [Display(Name = "مدیر تولید")]
        ProductionManager,
        [Display(Name = "خواننده")]
        Signer,
        [Display(Name = "دستیار کارگردان")]
        AssistantDirector,
        [Display(Name = "صدابردار")]
        Recordist
    }
    public enum PersonType
    {
        [Display(Name = "حقیقی")]
        Natural,
        [Display(Name = "حقوقی")]
        Legal
    }
    /// <summary>
    /// The first member, Local, is the default for an unset provider.
    /// </summary>
    public enum ProviderType
    {
        [Display(Name = "داخلی")]
        Local,
        [Display(Name = "ابرآروان")]
        Abrearvan,
        [Display(Name = "گپ فیلم")]
        GapFilm,
        [Display(Name = "فیلیمو")]
        Filimo,
        [Display(Name = "آی او")]
        AIO
    }
    /// <summary>
    /// Unknown comes first, so an unset PublisherType field reads as Unknown. Activity keeps its
    /// copy nullable, so a missing value there is null rather than Unknown.
    /// </summary>
    public enum PublisherType
    {
        [Display(Name = "ناشناخته")]
        Unknown,
        [Display(Name = "دایرکت")]
        Direct,
        [Display(Name = "کافه بازار")]
        CafeBazaar,
        [Display(Name = "مایکت")]
        Myket,
        [Display(Name = "گوگل پلی")]
        GooglePlay,
        [Display(Name = "وب")]
        Web,
    }
    public enum RasaType
    {
        [Display(Name = "چیت چت")]
        Chitchat,
        [Display(Name = "جستجو")]
        Search,
        [Display(Name = "رفتن")]
        GoTo
    }
    public enum SearchSortType
    {
        [Display(Name = "بر‌‌‌‌اساس سیستم")]
        SystemPopular,
        [Display(Name = "بر‌‌‌‌اساس کاربر")]
        UserPopular
    }
    /// <summary>
    /// Shares its name with the ServiceType in SharedKernel.Common.Objects, whose second member is
    /// Image instead of Event. A file that imports both namespaces must qualify the name or it gets
    /// an ambiguity error.
    /// </summary>
    public enum ServiceType
    {
        Video,
        Event
    }
    public enum UserProfile
    {
        [Display(Name = "عدم تکمیل پروفایل")]
        InCompletedProfile,
        [Display(Name = "تکمیل پروفایل")]
        CompleteProfile
    }
    /// <summary>
    /// Holds only Like and Bookmark, and their numbers differ from ActivityType's: Like is 0 here
    /// but 2 there, and Bookmark is 1 here but 4 there, so casting between the two by number does
    /// not line up.
    /// </summary>
    public enum VideoActivityType
    {
        [Display(Name = "لایک")]
        Like,
        [Display(Name = "ذخیره")]
        Bookmark
    }
    public enum VideoStatus
    {
        [Display(Name = "ایجاد شده")]
        Initial,
        [Display(Name = "آماده تایید")]
        Draft,
        [Display(Name = "تایید شده")]
        Confirmed,
    }
    public enum VideoType
    {
        [Display(Name = "")]
        Movie,
        [Display(Name = "")]
        TvSerie
    }
}

namespace SharedKernel.Common
{
    /// <summary>
    /// The using directive at the top of the file also covers this namespace block, which is why
    /// Display resolves here.
    /// </summary>
    public enum VideoGalleryType
    {
        [Display(Name = "کاور")]
        Cover,
        [Display(Name = "گالری")]
        Gallery,
        [Display(Name = "عکس عمودی")]
        Portrait,
        [Display(Name = "عکس افقی")]
        Landscape
    }
    public enum PersonGalleryType
    {
        [Display(Name = "آواتار")]
        Avatar,
        [Display(Name = "گالری")]
        Gallery
    }
    /// <summary>
    /// Holds home, genre and tag pages and the specific variants of genre and tag, valued 0 to 4.
    /// </summary>
    public enum PageType
    {
        [Display(Name = "خانه")]
        Home,
        [Display(Name = "ژانر")]
        Genre,
        [Display(Name = "تگ")]
        Tag,
        [Display(Name = "ژانر ویژه")]
        GenreSpecific,
        [Display(Name = "تگ ویژه")]
        TagSpecific,
    }
    public enum RowContentType
    {
        [Display(Name = "اسلایدر")]
        Slider,
        [Display(Name = "ادامه و تماشا")]
        ContinuePlay,
        [Display(Name = "ویژه عمودی")]
        FeaturedVertical,
        [Display(Name = "ویژه افقی")]
        FeaturedHorizontal,
        [Display(Name = "نرمال عمودی")]
        NormalVertical,
        [Display(Name = "نرمال افقی")]
        NormalHorizontal,
        [Display(Name = "مربع کوچک")]
        Smallsquare,
        [Display(Name = "بنر")]
        Banner,
        [Display(Name = "دایره")]
        Circle,
        [Display(Name = "اطلاعات")]
        Information
    }
    /// <summary>
    /// Has a single member, so its zero default is VideoDetail.
    /// </summary>
    public enum GoToPageType
    {
        [Display(Name = "جزئیات ویدیو")]
        VideoDetail
    }
}
