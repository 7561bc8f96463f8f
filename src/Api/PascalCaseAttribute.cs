/*
 * Marker attribute that the controller bases look for to choose PascalCase output.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace SharedKernel.Api;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class PascalCaseAttribute : ActionFilterAttribute
{
}
