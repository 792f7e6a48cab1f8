using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's texts, read from Resources/Localization.txt (one KEY=Text a line), and its number
/// formats.
/// </summary>
public static class Language
{

    private static Dictionary<string, string> texts;

    /// <summary>
    /// The text for the key; a key without text is returned as it is.
    /// </summary>
    public static string Get(string key)
    {
        string text;
        if (key != null && Texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    /// <summary>
    /// Groups thousands: 1000 gives "1,000".
    /// </summary>
    public static string FormatNumber(int value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// With shortForm, thousands and millions are abbreviated: 5000 gives "5K", 1250 "1.25K",
    /// 2000000 "2M"; otherwise, and below 1000, as FormatNumber.
    /// </summary>
    public static string FormatNumber(this int value, bool shortForm)
    {
        int size = value < 0 ? -value : value;
        if (!shortForm || size < 1000)
        {
            return FormatNumber(value);
        }
        if (size < 1000000)
        {
            return (value / 1000f).ToString("0.##", CultureInfo.InvariantCulture) + "K";
        }
        return (value / 1000000f).ToString("0.##", CultureInfo.InvariantCulture) + "M";
    }

    private static Dictionary<string, string> Texts
    {
        get
        {
            if (texts == null)
            {
                texts = new Dictionary<string, string>();
                TextAsset asset = Resources.Load<TextAsset>("Localization");
                if (asset != null)
                {
                    foreach (string line in asset.text.Split('\n'))
                    {
                        int separator = line.IndexOf('=');
                        if (separator > 0)
                        {
                            texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r');
                        }
                    }
                }
            }
            return texts;
        }
    }
}
