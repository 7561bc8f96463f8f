/*
 * Nested shape of a login response: a user carrying a token and a service account, whose current
 * service record holds a key.
 */
namespace SharedKernel.Api.Dtos.PersianSpeechDtos;
using System.Text.Json.Serialization;

public class LoginResponseDto
{
    public LoginResponseUserDto User { get; set; }
}

public class LoginResponseUserDto
{
    public string Token { get; set; }

    /// <summary>
    /// Properties without JsonPropertyName bind by their own names.
    /// </summary>
    [JsonPropertyName("nevisa_service_account")]
    public NevisaServiceAccountDto NevisaServiceAccount { get; set; }
}

public class NevisaServiceAccountDto
{
    [JsonPropertyName("current_service_record")]
    public CurrentServiceRecordDto CurrentServiceRecord { get; set; }
}

public class CurrentServiceRecordDto
{
    public string Key { get; set; }
}
