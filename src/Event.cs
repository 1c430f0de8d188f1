/*
 * Editor-created event asset with an id, a sprite and its display size.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Event",
                 menuName = "Senario/Event")]
public class Event : ScriptableObject
{
    public int id;
    public Sprite image;
    public Vector2 size;
}
