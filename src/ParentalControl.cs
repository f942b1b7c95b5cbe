using System;
using System.Text.RegularExpressions;

/// <summary>
/// Parental control helpers: the e-mail check and the confirmation code. The code is kept in
/// OptionsStorage.ConfirmEmailCode and must reach the parent by mail; this build has no mail service,
/// so the code is not sent and the log says so.
/// </summary>
public static class ParentalControl
{
    private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static bool IsEmailvalid(string email)
    {
        return !string.IsNullOrEmpty(email) && EmailRegex.IsMatch(email);
    }

    public static void SendConfirmationCode(string email)
    {
        OptionsStorage.ConfirmEmailCode = new Random().Next(100000, 1000000).ToString();
        Logger.LogWarning(Logger.LogComponents.Community, "No mail service: confirmation code not sent to " + email);
    }
}
