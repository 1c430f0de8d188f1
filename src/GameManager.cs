/*
 * Keeps static state shared across scenes and swaps scenes additively, leaving the Game scene
 * loaded. Callers set gameData and then run LoadScene as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Item
{
    public int id;
    public string name;
    public string description;
}

public class GameManager : MonoBehaviour
{
    public static GameData gameData;

    public static bool isTrial = true;

    /// <summary>
    /// On first run the flag is written as 1, so this reports true until EndTutorial stores 0.
    /// </summary>
    public static bool IsTutorial(){
        if(!PlayerPrefs.HasKey("IsTutorial")){
            PlayerPrefs.SetInt("IsTutorial", 1);
        }
        return PlayerPrefs.GetInt("IsTutorial") == 1;
    }

    public static void EndTutorial(){
        PlayerPrefs.SetInt("IsTutorial", 0);
    }

    public static IEnumerator LoadScene()
    {
        // A null gameData falls back to the Tap scene with key 1, which MenuManager.OnStartClick
        // relies on.
        if (gameData == null)
        {
            gameData = new GameData
            {
                scene = "Tap",
                primaryKey = 1
            };
        }
        
        for (int i = 0; i < SceneManager.sceneCount; i++) {
            var name = SceneManager.GetSceneAt(i).name;

            if (name != "Game") {
                SceneManager.UnloadSceneAsync(name);
            }
        }

        SceneManager.LoadScene(gameData.scene, LoadSceneMode.Additive);

        Scene scene = SceneManager.GetSceneByName(gameData.scene);
        // LoadScene returns before the scene has finished loading, so this waits a frame at a time
        // until isLoaded before making the scene active.
        while (!scene.isLoaded)
        {
            yield return null;
        }
        SceneManager.SetActiveScene(scene);
    }
}
