// Stand-in for the AudioController audio plug-in: there is no audio device, so Play logs the clip and category volumes are only kept.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

    static AudioController()
    {
        EngineHost.Resetting += () => volumes.Clear();
    }

    public static void Play(string audioID)
    {
        Debug.Log("Audio: play " + audioID);
    }

    public static void Play(string audioID, float volume, float delay = 0, float startTime = 0)
    {
        Debug.Log("Audio: play " + audioID + " volume " + volume);
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        volumes[category] = volume;
        Debug.Log("Audio: category " + category + " volume " + volume);
    }

    /// <summary>The volume last set for the category, 1 when never set.</summary>
    public static float GetCategoryVolume(string category)
    {
        float v;
        return volumes.TryGetValue(category, out v) ? v : 1f;
    }
}
