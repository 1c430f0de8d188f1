/*
 * Editor-created asset naming a scene and a previous scene, with an id and a primary key.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameData",
                 menuName = "GameData/GameData")]
public class GameData : ScriptableObject
{
    public int id;
    public string scene;
    public int primaryKey;
    public string prevScene;
}
