/*
 * Serializable record that ties an audio clip and a volume from 0 to 1 to a Type tag.
 */
using System;
using UnityEngine;

[Serializable]
public struct SoundEffect
{
    public enum Type
    {
        Click,
        Victory,
        Defeat,
        Taxes,
        BuildInCity
    }

    public AudioClip clip;
    
    [Range(0.0f, 1.0f)]
    public float volume;
    
    public Type type;
}
