/*
 * Compares dotted client version strings by collapsing each into one decimal number and comparing
 * them as floats.
 */
using System;
using System.Globalization;

/// <summary>
/// the version of the client
/// </summary>
public class ClientVersionUtil
{
    public const string CLIENT_VERSION_2_0 = "2.0";
    public const string CLIENT_VERSION_2_1 = "2.1";
    public const string CLIENT_VERSION_2_2 = "2.2";
    public const string CLIENT_VERSION_2_3 = "2.3";
    public const string CLIENT_VERSION_2_4 = "2.4";

    public static bool isVersionGreaterThan(string clientVersion, string compareVersion)
    {

        try
        {
            // Only the client version is normalised; e.g. "2.4.5" becomes 2.45, which is greater
            // than "2.4". Parse errors, including a null version, are logged and give false.
            float cv = float.Parse(normalizeVersion(clientVersion), CultureInfo.InvariantCulture);
            float com = float.Parse(compareVersion, CultureInfo.InvariantCulture);


            return cv > com;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
        return false;
    }

    private static string normalizeVersion(string version)
    { // converts 2.4.5.3 to 2.4534
        int dotIndex = version.IndexOf('.');
        if (dotIndex == -1)
        {
            return version;
        }
        string value = version.Replace(".", string.Empty);

        return value.Substring(0, dotIndex) + "." + value.Substring(dotIndex);
    }
}
