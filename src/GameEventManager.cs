/*
 * Relays game events to OnEvent subscribers; the shorter overloads default amount to 1, isAbsolute
 * to false and data to null. BindToGame subscribes to the coin currency so that spending fires
 * CoinsSpend.
 */
using System;

/// <summary>
/// Simple wrapper for calling gamemanager events
/// </summary>
public class GameEventManager
{
    public delegate void EventHandler(GameEventManager manager, GameEventType gameEvent, int amount, bool isAbsolute, string data);

    public event EventHandler OnEvent; 
    
    public void BindToGame(Game game)
    {
        game.Director.UserSettings.Currency.CoinsChanged += HandleGameDirectorUserSettingsCurrencyCoinsChanged;
    }

    public void FireEvent(GameEventType eventType)
    {
        FireEvent(eventType, 1); 
    }

    public void FireEvent(GameEventType eventType, int amount)
    {
        FireEvent(eventType, amount, false, null); 
    }

    public void FireEvent(GameEventType eventType, int amount, bool isAbsolute, string data = null)
    {
        if (OnEvent != null)
            OnEvent(this, eventType, amount, isAbsolute, data); 
    }

    private void HandleGameDirectorUserSettingsCurrencyCoinsChanged(CurrencyManager obj, int lastCoins, int newCoins)
    {
        // For example, 100 coins down to 70 gives 30 and fires CoinsSpend with 30. A gain gives
        // zero or less and fires nothing.
        int coinDifference = lastCoins - newCoins;

        if (coinDifference > 0)
            FireEvent(GameEventType.CoinsSpend, coinDifference); 
    }
}
