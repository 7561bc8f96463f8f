/*
 * Counterpart of the other controller base: it returns JsonResultApi from Result<T> values instead
 * of Output<T>. ProcessResult looks for PascalCase on the class and then on the current action's
 * method. It passes that flag, plus the response in the Result<T> case, to the ProcessResult
 * extension.
 */
using Microsoft.AspNetCore.Mvc;
using SharedKernel.Attributes;
using SharedKernel.Common;
using SharedKernel.Common.Objects;

namespace SharedKernel.Api;

[ApiController]
[Route("api/v{version:apiVersion}/[controller]")]
[Produces("application/json")]
[ServiceFilter(typeof(ValidateModelStateAttribute))]
[ServerTimeHeader]
public class RalnotiaApiControllerBase : Controller
{
    private bool HasPascalAttribute()
    {
        if (this.GetType().GetCustomAttributes(true).Where(a => a.GetType().Equals(typeof(PascalCaseAttribute))).Any())
        {
            return true;
        }

        // Reads the running action through ControllerContext, so this only works during a request.
        if (this.ControllerContext.ActionDescriptor.MethodInfo.GetCustomAttributes(true).Where(a => a.GetType()
                .Equals(typeof(PascalCaseAttribute)))
            .Any())
        {
            return true;
        }

        return false;
    }

    [NonAction]
    [ApiExplorerSettings(IgnoreApi = true)]
    public virtual JsonResultApi ProcessResult(object data)
    {
        var hasPascal = HasPascalAttribute();
        return data.ProcessResult(hasPascal);
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    public virtual JsonResultApi ProcessResult<TResult>(Result<TResult> result) where TResult : class
    {
        var hasPascal = HasPascalAttribute();
        return result.ProcessResult(this.Response, hasPascal);
    }
}
