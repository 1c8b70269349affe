// Stand-in for Wwise's sound engine (AkSoundEngine): plays nothing, records each posted event for
// the host to read.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
    private static uint lastPlayingId;

    /// <summary>Each event posted: its Wwise id and the object it was posted on.</summary>
    public static readonly List<KeyValuePair<uint, GameObject>> postedEvents = new List<KeyValuePair<uint, GameObject>>();

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        postedEvents.Add(new KeyValuePair<uint, GameObject>(eventId, gameObject));
        return ++lastPlayingId;
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        return PostEvent(GetIDFromString(eventName), gameObject);
    }

    /// <summary>Wwise's id of a name: the 32-bit FNV-1 hash of its lower-case bytes.</summary>
    public static uint GetIDFromString(string name)
    {
        return Fnv1(Encoding.UTF8.GetBytes(name.ToLowerInvariant()));
    }

    /// <summary>Loads a bank from its bytes; its id is the hash of the bytes.</summary>
    public static uint LoadBank(byte[] bank)
    {
        return Fnv1(bank);
    }

    private static uint Fnv1(byte[] bytes)
    {
        uint hash = 2166136261;
        foreach (byte b in bytes)
        {
            hash = (hash * 16777619) ^ b;
        }
        return hash;
    }
}
