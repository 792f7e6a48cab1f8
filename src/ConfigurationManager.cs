using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Owns the configuration: the one last received from the server (cached in PlayerPrefs) or else
/// the bundled Resources/Configuration.json, replaced whenever the server sends a new one.
/// </summary>
public class ConfigurationManager
{

    private const string PREFS_CONFIGURATION = "ConfigurationJson";

    private CloudClient cloudClient;

    public event Action<Configuration> ConfigurationUpdated;

    public ConfigurationManager(CloudClient cloudClient)
    {
        this.cloudClient = cloudClient;
        this.Config = Parse(PlayerPrefs.GetString(PREFS_CONFIGURATION, null));
        if (this.Config == null)
        {
            this.Config = Parse(Resources.Load<TextAsset>("Configuration").text);
        }
    }

    public Configuration Config { get; private set; }

    /// <summary>
    /// Asks the server for its configuration; a readable answer replaces Config, is cached and is
    /// announced through ConfigurationUpdated.
    /// </summary>
    public IEnumerator LoadConfigurationCr()
    {
        string json = null;
        yield return this.cloudClient.LoadConfigurationCr(delegate (string text)
        {
            json = text;
        });
        Configuration config = Parse(json);
        if (config != null)
        {
            this.Config = config;
            PlayerPrefs.SetString(PREFS_CONFIGURATION, json);
            PlayerPrefs.Save();
            if (this.ConfigurationUpdated != null)
            {
                this.ConfigurationUpdated(config);
            }
        }
    }

    private static Configuration Parse(string json)
    {
        Hashtable table = string.IsNullOrEmpty(json) ? null : MyMiniJsonExtensions.hashtableFromJson(json);
        return table != null ? JsonSerializer.HashtableToObject<Configuration>(table) : null;
    }
}
