namespace SharedKernel.Common.Objects
{
    /// <summary>
    /// Per-request holder registered scoped by InjectRalnotiaSharedKernelCommonServices.
    /// </summary>
    public class RequestContext
    {
    }
}
