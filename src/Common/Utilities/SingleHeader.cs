namespace SharedKernel.Common.Utilities
{
    /// <summary>
    /// One request header, as PostStreamSingleHeader takes it.
    /// </summary>
    public class SingleHeader
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
