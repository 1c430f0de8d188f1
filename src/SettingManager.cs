/*
 * Handles the settings screen's back and new-game buttons. Each plays the click sound on the
 * AudioSource of the referenced object, replaces the game data with the menu scene and key 0, and
 * starts the scene load. New game also deletes every PlayerPrefs entry first. Both rely on Start
 * having loaded the audio library.
 */
using UnityEngine;
using System.Linq;

public class SettingManager : MonoBehaviour
{
    public GuidReference m_guidReference;
    [SerializeField] private AudioLibrary audioLibrary;

    private void Start()
    {
        audioLibrary = (AudioLibrary)Resources.Load("Audios/AudioLibrary");
    }

    public void OnBack()
    {
        AudioSource audioSource = this.m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();
        GameManager.gameData = new GameData
        {
            scene = "Menu",
            primaryKey = 0
        };
        StartCoroutine(GameManager.LoadScene());
    }

    public void OnNewGame()
    {
        AudioSource audioSource = this.m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();
        // Runs before the scene load starts, so the menu reads no saved values.
        PlayerPrefs.DeleteAll();
        GameManager.gameData = new GameData
        {
            scene = "Menu",
            primaryKey = 0
        };
        StartCoroutine(GameManager.LoadScene());
    }
}
