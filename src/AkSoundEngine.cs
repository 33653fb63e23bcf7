/*
 * SetSwitch does nothing, and PostEvent returns 1 for any event, so callers never receive
 * AK_INVALID_PLAYING_ID (0).
 */
using UnityEngine;

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0u;

    public static void SetSwitch(string switchType, string switchName, GameObject source)
    {

    }

    public static uint PostEvent(string eventName, GameObject source)
    {
        return 1;
    }
} 
