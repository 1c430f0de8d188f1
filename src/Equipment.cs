/*
 * Editor-created equipment asset with a sprite, a display size and rows of cost, attack and money
 * per level; UserEquipment loads these by id and picks a row by level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Equipment",
                 menuName = "Equipment/Equipment")]
public class Equipment : ScriptableObject
{
    public int id;
    public new string name;
    public Sprite image;
    public Vector2 size;

    public List<EquipmentLevel> equipmentLevels = new List<EquipmentLevel>();
}

[System.Serializable]
public class EquipmentLevel
{
    public int level;
    public int cost;
    public int attack;
    public int money;
}
