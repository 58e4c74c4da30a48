/*
 * Scales every AudioSource on this object and its children once at start by the global volume
 * multiplier.
 */
using UnityEngine;

public class AudioControl : MonoBehaviour
{
    void Start()
    {
        AudioSource[] _audioSources = GetComponentsInChildren<AudioSource>();

        foreach (AudioSource source in _audioSources)
        {
            source.volume = source.volume * GlobalSettings.VolumeMultiplier;
        }
    }
}
