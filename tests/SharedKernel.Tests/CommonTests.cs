/*
 * Checks two shared helpers: version strings compared segment by segment as numbers, and the
 * case-insensitive lookup from text to KeywordVectorType, which gives Undefined for unknown text.
 */
using SharedKernel.Common.Enums;
using SharedKernel.Common.Extenstions;

namespace SharedKernel.Tests;

public class CommonTests
{
    /// <summary>
    /// 1.10.0 beats 1.9.5 since 10 &gt; 9 as numbers, and 2.0 ranks below 2.0.1, so a missing
    /// segment counts lower.
    /// </summary>
    [Theory]
    [InlineData("1.10.0", "1.9.5", 1)]
    [InlineData("2.0", "2.0.1", -1)]
    [InlineData("1.2.1", "1.2", 1)]
    [InlineData("1.2.3", "1.2.3", 0)]
    [InlineData("1.a", "1.b", -1)]
    public void CompareVersionStringsComparesPartByPart(string v1, string v2, int expected)
    {
        Assert.Equal(expected, VersionExtensions.CompareVersionStrings(v1, v2));
    }

    [Theory]
    [InlineData("Genre", KeywordVectorType.Genre)]
    [InlineData("TAG", KeywordVectorType.Tag)]
    [InlineData("actor", KeywordVectorType.Undefined)]
    public void FindKeywordVectorTypeMatchesIgnoringCase(string text, KeywordVectorType expected)
    {
        Assert.Equal(expected, text.FindKeywordVectorType());
    }
}
