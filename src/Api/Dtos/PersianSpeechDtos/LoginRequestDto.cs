/*
 * Login request body; Username travels under the username_or_phone_or_email JSON key.
 */
namespace SharedKernel.Api.Dtos.PersianSpeechDtos;
using System.Text.Json.Serialization;

public class LoginRequestDto
{
    [JsonPropertyName("username_or_phone_or_email")]
    public string Username { get; set; }

    [JsonPropertyName("password")]
    public string Password { get; set; }
}
