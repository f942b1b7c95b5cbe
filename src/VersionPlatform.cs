/*
 * Turns a dotted version string into a float and stores it with its platform, falling back to a
 * fixed version chosen by platform when the string is empty.
 */
using System;
using System.Globalization;

public class VersionPlatform
{
    public VersionPlatform(string version, string platform)
    {
        Set(version, platform);
    }

    public void Set(string version, string platform)
    {
        if (!string.IsNullOrEmpty(version))
        {
            // Everything after the first dot is joined into the fraction, so 1.2.3 becomes 1.23.
            var versions = version.Split('.');
            var ver = string.Empty;
            for (int i = 1; i < versions.Length; i++)
            {
                ver += versions[i];
            }

            Version = float.Parse(string.Format("{0}.{1}", versions[0], ver), CultureInfo.InvariantCulture);
        }
        else
        {
            if (platform.ToLower() == "j")
            {
                Version = 2.8f;
            }
            else
            {
                Version = 1.2f;
            }
        }

        Platform = platform;
    }


    public string Platform { get; private set; }
    public float Version { get; private set; }
}
