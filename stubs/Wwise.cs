// Plain stand-in for the Wwise sound engine (AkSoundEngine): it plays nothing and keeps, for the
// host, the banks loaded, the events posted (name and emitter) and the last value of each RTPC.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public const int AK_DEFAULT_POOL_ID = -1;

    /// <summary>Host: the banks loaded, in order.</summary>
    public static readonly List<string> LoadedBanks = new List<string>();

    /// <summary>Host: every event posted, with its emitter.</summary>
    public static readonly List<(string name, GameObject emitter)> PostedEvents = new List<(string, GameObject)>();

    /// <summary>Host: the last value sent for each RTPC.</summary>
    public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();

    public static int LoadBank(string bankName, int memPoolId, out uint bankID)
    {
        LoadedBanks.Add(bankName);
        bankID = (uint)LoadedBanks.Count;
        return 1;
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        PostedEvents.Add((eventName, gameObject));
        return (uint)PostedEvents.Count;
    }

    public static int SetRTPCValue(string name, float value)
    {
        RTPCValues[name] = value;
        return 1;
    }

    public static void Reset()
    {
        LoadedBanks.Clear();
        PostedEvents.Clear();
        RTPCValues.Clear();
    }
}
