/*
 * Runs the main menu. Start loads the audio library resource, adds the Game scene once and shows
 * the trial label when GameManager.isTrial is set. Each button handler plays SE_Click01 through
 * the referenced object's AudioSource, sets GameManager.gameData and starts GameManager.LoadScene.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public GuidReference m_guidReference;

    [SerializeField]
    public AudioLibrary audioLibrary;

    [SerializeField]
    public GameObject trialText;

    void Start()
    {
        // This load replaces any library assigned in the Inspector.
        audioLibrary = (AudioLibrary)Resources.Load("Audios/AudioLibrary");

        // Game is loaded only when no loaded scene has that name, so returning to the menu does
        // not add a second copy.
        if (!AlreadyLoadScene("Game")) {
            SceneManager.LoadScene("Game", LoadSceneMode.Additive);
        }

        if (GameManager.isTrial) {
            trialText.SetActive(true);
        }
    }

    public void OnStartClick() 
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        // Clearing gameData makes LoadScene default to the Tap scene with key 1.
        GameManager.gameData = null;
        StartCoroutine(GameManager.LoadScene());
    }

    public void OnEventLibrary()
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        GameManager.gameData = new GameData()
        {
            scene = "EventLibrary",
            primaryKey = 0
        };
        StartCoroutine(GameManager.LoadScene());
    }

    public void OnSetting()
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        GameManager.gameData = new GameData()
        {
            scene = "Setting",
            primaryKey = 0
        };
        StartCoroutine(GameManager.LoadScene());
    }

    public bool AlreadyLoadScene(string name)
    {
        return SceneManager.GetAllScenes().Any(scene => scene.name == name);
    }
}
