/*
 * Editor-created asset holding an array of audio clips, each paired with a name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioLibrary",
                 menuName = "AudioLibrary/AudioLibrary")]
public class AudioLibrary : ScriptableObject
{
    public AudioPack[] audios;
}

[System.Serializable]
public class AudioPack
{
    public string name;
    public AudioClip audioClip;
}
