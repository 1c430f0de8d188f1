/*
 * Editor-created scenario asset with a title, terms, bgm, a character, the GameData to move to
 * next, and an ordered list of steps. Each step is typed as a standing-character step or an event
 * step, and carries placed characters or event images, a message, a sound effect and a background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Senario",
                 menuName = "Senario/Senario")]
public class Senario : ScriptableObject
{
    public string title;
    public string terms;
    public AudioClip bgm;
    public Character character;
    public GameData nextGameData;
    public List<SenarioData> senarioDatas = new List<SenarioData>();
}

[System.Serializable]
public class SenarioData
{
    public int id;
    public SENARIO_TYPE type;
    public List<CharacterPack> characterPacks;
    public List<EventPack> eventPacks;
    [TextArea] public string message;
    public AudioClip se;
    public Sprite background;
}

[System.Serializable]
public class CharacterPack
{
    /// <summary>
    /// Marks which of the placed characters in a step is the main one.
    /// </summary>
    public bool isMain;
    public Character character;
    public CHARACTER_IMAGE_TYPE type;
    public Vector3 position;
}

[System.Serializable]
public class EventPack
{
    public Sprite image;
    public Vector2 size;
    public Vector3 position;
}

public enum CHARACTER_IMAGE_TYPE
{
    NORMAL = 1,
    ANGRY = 2,
    RAGE = 3
}

public enum SENARIO_TYPE
{
    STAND = 1,
    EVENT = 2
}
