/*
 * Base for API controllers: versioned api/v{version}/[controller] routes, JSON output, model-state
 * validation and a server-time header come from the class attributes. Actions hand their data or
 * an Output<T> to ProcessOutput. It checks for PascalCase on the controller or on the running
 * action, and passes that flag to the shared ProcessOutput extension.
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
public class ApiControllerBase : Controller
{
    private bool HasPascalAttribute()
    {
        // Only the exact attribute type matches. The class is checked first, so a class-level
        // PascalCase covers every action.
        if (this.GetType().GetCustomAttributes(true).Where(a => a.GetType().Equals(typeof(PascalCaseAttribute))).Any())
        {
            return true;
        }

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
    public virtual JsonOutputApi ProcessOutput(object data)
    {
        var hasPascal = HasPascalAttribute();
        return data.ProcessOutput(hasPascal);
    }

    [ApiExplorerSettings(IgnoreApi = true)]
    public virtual JsonOutputApi ProcessOutput<TResult>(Output<TResult> result) where TResult : class
    {
        var hasPascal = HasPascalAttribute();
        return result.ProcessOutput(this.Response, hasPascal);
    }
}
