using SharedKernel.Common.Interfaces;

namespace SharedKernel.Common.Objects;
public class Result
{
    public string Message { get; set; }
    public bool Success { get; set; }
}
public class Result<T>
{
    public T Data { get; set; }
    public string Message { get; set; }
    public bool Success { get; set; }
}

/// <summary>
/// Adds data, message and success on top of the draw and record counts from PagingResult.
/// </summary>
public class PagingResultDto<T> : PagingResult, IPagingGetResult
{
    public List<T> Data { get; set; }
    public string Message { get; set; }
    public bool Success { get; set; }
}
public class PagingResult
{
    /// <summary>
    /// The paging counts are doubles, so they keep their numeric form when serialized.
    /// </summary>
    public double draw { get; set; }
    public double recordsFiltered { get; set; }
    public double recordsTotal { get; set; }
}
