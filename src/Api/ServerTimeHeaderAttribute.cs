/*
 * Result filter that stamps each response with a servertime header holding
 * DateTimeExtention.IranNow(), before the result executes.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using SharedKernel.Common.Extenstions;

namespace SharedKernel.Api;

public class ServerTimeHeaderAttribute : ResultFilterAttribute
{
    public override void OnResultExecuting(ResultExecutingContext context)
    {
        // Hour, minute and second are unpadded, so 9:05:07 is written as 9:5:7.
        context.HttpContext.Response.Headers.Add("servertime", DateTimeExtention.IranNow().ToString("yyyy-MM-ddTH:m:s"));

        base.OnResultExecuting(context);
    }
}
