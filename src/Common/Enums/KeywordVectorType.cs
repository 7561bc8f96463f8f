/*
 * Kinds of keyword vector. Undefined is zero, so it is the default.
 */
namespace SharedKernel.Common.Enums;

public enum KeywordVectorType
{
    Undefined,
    Tag,
    Genre
}
