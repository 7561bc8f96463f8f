/*
 * Connection settings: a service URL and login credentials.
 */
namespace SharedKernel.Api.Dtos;

public class PersianSpeechSettingDto
{
    public string Url { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
}
