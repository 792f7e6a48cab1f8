// Stand-in for the game server's client: registers this device and the signed-in Facebook player in
// the local server store, caches the player and the friends (every other player in the store) and
// keeps the device and player ids in PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudClient
{
    private const string DeviceIdKey = "CloudClient.DeviceId";
    private const string CloudIdKey = "CloudClient.CloudId";

    private readonly FacebookClient facebookClient;

    public CloudClient(FacebookClient facebookClient, OneSignalManager oneSignalManager)
    {
        this.facebookClient = facebookClient;
        this.CachedFriends = new List<CloudUser>();
        if (PlayerPrefs.HasKey(DeviceIdKey))
        {
            this.CachedDevice = PlayerPrefs.GetString(DeviceIdKey);
        }
        if (PlayerPrefs.HasKey(CloudIdKey))
        {
            CacheUser(GameServerStore.Load(), PlayerPrefs.GetString(CloudIdKey));
        }
    }

    /// <summary>
    /// The registered device id; null until a registration succeeded.
    /// </summary>
    public string CachedDevice { get; private set; }
    public CloudUser CachedMe { get; private set; }
    public List<CloudUser> CachedFriends { get; private set; }

    public bool HasValidUser
    {
        get { return CachedMe != null; }
    }

    public CloudUser GetUserForCloudId(string cloudId)
    {
        if (CachedMe != null && CachedMe.CloudId == cloudId)
        {
            return CachedMe;
        }
        return CachedFriends.Find(u => u.CloudId == cloudId);
    }

    /// <summary>
    /// Registers the device once, and the Facebook player while the session is valid; then refreshes
    /// the cached player and friends.
    /// </summary>
    public IEnumerator UpdateRegistrationCr()
    {
        GameServerStore store = GameServerStore.Load();
        if (CachedDevice == null)
        {
            CachedDevice = store.AddDevice();
            PlayerPrefs.SetString(DeviceIdKey, CachedDevice);
        }
        if (facebookClient.IsSessionValid)
        {
            CloudUser me = store.GetOrAddPlayer(facebookClient.CachedMe.Id, facebookClient.CachedMe.Name);
            PlayerPrefs.SetString(CloudIdKey, me.CloudId);
            CacheUser(store, me.CloudId);
        }
        else if (CachedMe != null)
        {
            CacheUser(store, CachedMe.CloudId);
        }
        store.Save();
        PlayerPrefs.Save();
        yield break;
    }

    public void ClearCachedAndPersistedUserData()
    {
        CachedMe = null;
        CachedFriends = new List<CloudUser>();
        PlayerPrefs.DeleteKey(CloudIdKey);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Answers the configuration JSON text the server holds, or null.
    /// </summary>
    public IEnumerator LoadConfigurationCr(Action<string> onConfigJson)
    {
        onConfigJson(GameServerStore.Load().Configuration);
        yield break;
    }

    private void CacheUser(GameServerStore store, string cloudId)
    {
        CachedMe = store.GetPlayer(cloudId);
        CachedFriends = CachedMe != null ? store.GetPlayersExcept(cloudId) : new List<CloudUser>();
    }
}
