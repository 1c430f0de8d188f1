/*
 * Editor-created character asset with an id, a name, a tap voice clip, sprites keyed by expression
 * type with their display sizes, and rows of hp and scenario id per level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Character",
                 menuName = "Character/Character")]
public class Character : ScriptableObject
{
    public int id;
    /// <summary>
    /// The new modifier hides the inherited Object.name, so this serialized field is separate from
    /// the asset's own name.
    /// </summary>
    public new string name;

    public AudioClip tapVoice;

    public List<CharacterImage> characterImages = new List<CharacterImage>();
    public List<CharacterLevel> characterLevels = new List<CharacterLevel>();
}

[System.Serializable]
public class CharacterImage
{
    public CHARACTER_IMAGE_TYPE type;
    public Sprite image;
    public Vector2 size;
}

[System.Serializable]
public class CharacterLevel
{
    public int level;
    public int hp;
    public int senarioId;
}
