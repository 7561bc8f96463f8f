namespace SharedKernel.Common.Objects
{
    /// <summary>
    /// The extensions a FileType member accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FleTypeExtensionsAttribute : Attribute
    {
        public FleTypeExtensionsAttribute(string[] extensions)
        {
            Extensions = extensions;
        }

        public string[] Extensions { get; }
    }

    /// <summary>
    /// The size limit of a FileType member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FizeSizeAttribute : Attribute
    {
        public FizeSizeAttribute(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }
}
