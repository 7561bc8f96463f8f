/*
 * A status and message outcome, with Output<T> adding a payload. The static factories set Status
 * together with either Data or Message, never both.
 */
namespace SharedKernel.Common.Objects
{
    /// <summary>
    /// Outcome of a service call; Status decides the HTTP status the controller bases answer with.
    /// </summary>
    public class Output
    {
        public OutputStatus Status { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Returns a plain Output with no Data, which still maps to 200.
        /// </summary>
        public static Output Ok()
        {
            return new Output { Status = OutputStatus.Ok };
        }

        public static Output<T> Ok<T>(T data)
        {
            return new Output<T> { Status = OutputStatus.Ok, Data = data };
        }

        public static Output<T> BadRequest<T>(T data)
        {
            return new Output<T> { Status = OutputStatus.BadRequest, Data = data };
        }

        /// <summary>
        /// Only Message is set, so Data stays default(T), for example null for
        /// Output&lt;string&gt;.
        /// </summary>
        public static Output<T> Unauthorized<T>(string message)
        {
            return new Output<T> { Status = OutputStatus.Unauthorized, Message = message };
        }
    }

    public class Output<T> : Output
    {
        public T Data { get; set; }
    }
}
