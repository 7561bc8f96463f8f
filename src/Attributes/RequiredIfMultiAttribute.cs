/*
 * Validation attribute that makes a property required only while another property on the same
 * object, found by name, equals one of a set of values. IsValid reads the other property through
 * reflection. AddValidation emits matching data-val attributes for client-side scripts.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;

namespace SharedKernel.Attributes;

public class RequiredIfMultiAttribute : ValidationAttribute, IClientModelValidator
{
    private readonly string DependentProperty;
    private readonly object[] DependentPropertyValue;
    public RequiredIfMultiAttribute(string dependentProperty, params object[] dependentPropertyValue)
    {
        DependentProperty = dependentProperty;
        DependentPropertyValue = dependentPropertyValue;
    }
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // A name that matches no property fails validation with "Unknown property" rather than
        // throwing.
        var dependentProperty = validationContext.ObjectType.GetRuntimeProperties().FirstOrDefault(a => a.Name == this.DependentProperty);
        if (dependentProperty == null)
        {
            return new ValidationResult("Unknown property");
        }
        var otherValue = dependentProperty.GetValue(validationContext.ObjectInstance, null);

        // check if this value is actually required
        if (otherValue == null) return ValidationResult.Success;

        // Equals compares boxed values together with their types, so a boxed int 2 does not match
        // a long 2 or an enum member. Example: with values (1, 2) and the other property at 2, an
        // empty value fails; with the other property at 3, it passes.
        if (DependentPropertyValue.Where(a => Equals(a, otherValue)).Any())
        {
            // Only null and the empty string count as missing; whitespace passes.
            if (value == null || (value as string) == string.Empty)
            {
                return new ValidationResult(string.Format(CultureInfo.CurrentCulture,
                FormatErrorMessage(validationContext.DisplayName), DependentProperty));
            }
        }

        return ValidationResult.Success;
    }

    public void AddValidation(Microsoft.AspNetCore.Mvc.ModelBinding.Validation.ClientModelValidationContext context)
    {
        var errormessage = String.Format(CultureInfo.CurrentCulture, FormatErrorMessage(context.ModelMetadata.GetDisplayName()), DependentProperty);
        context.Attributes.TryAdd("data-val", "true");
        // Add throws if these keys are already present. The value list is sent as a JSON array,
        // e.g. [1,2].
        context.Attributes.Add("data-val-requiredIfMulti", errormessage);
        context.Attributes.Add("data-val-requiredIfMulti-otherPropertyName", DependentProperty);
        context.Attributes.Add("data-val-requiredIfMulti-otherPropertyValue", JsonSerializer.Serialize(DependentPropertyValue));
    }
}
