// Stand-in for the Cytaren ad SDK: no ad is shown; a rewarded video reports as watched.
using System;

public class CytarenSdk
{
    public static readonly CytarenSdk Instance = new CytarenSdk();

    public static void PlayVideo(Action onSuccess)
    {
        onSuccess();
    }

    public void ShowInterstitial()
    {
    }
}
