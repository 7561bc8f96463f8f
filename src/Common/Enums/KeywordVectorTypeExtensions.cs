/*
 * Maps text to KeywordVectorType while ignoring case. "Genre" or "TAG" match, any other text gives
 * Undefined, and null throws.
 */
namespace SharedKernel.Common.Enums
{
    public static class KeywordVectorTypeExtensions
    {        
        public static KeywordVectorType FindKeywordVectorType(this string type)
        {
            return type.ToLower() == "genre" ? KeywordVectorType.Genre :
                type.ToLower() == "tag" ? KeywordVectorType.Tag :
                KeywordVectorType.Undefined;
        }
    }
}
