/*
 * Defines the result wrappers, each a success flag with a message, plus a paging payload.
 */
using SharedKernel.Common.Interfaces;

namespace SharedKernel.Common.Objects;
public class Result
{
    public string Message { get; set; }
    public bool Success { get; set; }

    public static Result Ok()
    {
        return new Result { Success = true };
    }

    public static Result<T> Ok<T>(T data)
    {
        return new Result<T> { Success = true, Data = data };
    }

    /// <summary>
    /// Fail sets only Message, which leaves Success at its default of false, and the generic Fail
    /// also leaves Data at default(T).
    /// </summary>
    public static Result Fail(string message)
    {
        return new Result { Message = message };
    }

    public static Result<T> Fail<T>(string message)
    {
        return new Result<T> { Message = message };
    }
}
public class Result<T> : Result
{
    public T Data { get; set; }
}

/// <summary>
/// Does not derive from Result: its Message and Success are separate properties, and the counts
/// come from PagingResult.
/// </summary>
public class PagingResultDto<T> : PagingResult, IPagingGetResult
{
    public List<T> Data { get; set; }
    public string Message { get; set; }
    public bool Success { get; set; }
}
public class PagingResult
{
    public double draw { get; set; }
    public double recordsFiltered { get; set; }
    public double recordsTotal { get; set; }
}
