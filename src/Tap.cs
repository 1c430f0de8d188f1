/*
 * Editor-created tap asset linking a character to a screen position, a background and bgm.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tap",
                 menuName = "Tap/Tap")]
public class Tap : ScriptableObject
{
    public int id;
    public Character character;
    public Vector2 position;
    public Sprite background;
    public AudioClip bgm;
}
