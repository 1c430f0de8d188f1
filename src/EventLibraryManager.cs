/*
 * Fills a list with one box per scenario record for the character from the Tap1 resource, and
 * turns clicks into scene changes. Start loads the Tap asset and builds the record source, then
 * SetSenarioList rebuilds the boxes. Each enabled box calls OnSenario, which plays a click, sets
 * GameManager.gameData and starts GameManager.LoadScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class EventLibraryManager : MonoBehaviour
{
    public GuidReference m_guidReference;

    [SerializeField]
    private AudioLibrary audioLibrary;

    [SerializeField]
    private GameObject senarioContent;

    [SerializeField]
    private GameObject senarioList;

    [SerializeField]
    private GameObject senarioBox;

    UserCharacterSenario userCharacterSenario;

    Tap tap;

    void Start()
    {
        // The Tap asset's character decides which scenario records are listed.
        tap = (Tap)Resources.Load("Tap/Tap1");
        userCharacterSenario = new UserCharacterSenario(tap.character);
        SetUI();
    }

    void SetUI()
    {
        SetSenarioList();
    }

    public void SetSenarioList()
    {
        // Old boxes are removed first, so calling this again does not leave duplicate entries.
        foreach (Transform n in senarioContent.transform)
        {
            Destroy(n.gameObject);
        }
        
        foreach (UserCharacterSenarioData senarioData in userCharacterSenario.GetUserCharacterSenarios())
        {
            // The record's senarioId picks the asset by name, so id 3 loads Senarios/Senario3, and
            // its title fills the box.
            var senario = (Senario)Resources.Load($"Senarios/Senario{senarioData.senarioId}");

            GameObject instance = Instantiate(senarioBox);
            SenarioParam senarioParam = instance.transform.Find("SenarioParam").GetComponent<SenarioParam>();
            senarioParam.senarioId = senarioData.senarioId;
            senarioParam.status = senarioData.status;
            instance.transform.Find("Title").GetComponent<Text>().text = senario.title;

            var newTitle = instance.transform.Find("New");
            var clickButton = instance.transform.Find("ClickButton");

            // Status 0 leaves the button disabled with no listener. Status 1 enables it and shows
            // the New label. Status 2 enables it without the label. Any other value keeps the
            // prefab's defaults and adds no listener.
            switch (senarioData.status)
            {
                case 0:
                    newTitle.gameObject.SetActive(false);
                    clickButton.GetComponent<Button>().interactable = false;
                    break;
                case 1:
                    newTitle.gameObject.SetActive(true);
                    clickButton.GetComponent<Button>().interactable = true;
                    clickButton.GetComponent<Button>().onClick.AddListener(() => OnSenario(senarioData.senarioId));
                    break;
                case 2:
                    newTitle.gameObject.SetActive(false);
                    clickButton.GetComponent<Button>().interactable = true;
                    clickButton.GetComponent<Button>().onClick.AddListener(() => OnSenario(senarioData.senarioId));
                    break;
            }
            // Reparenting keeps the world scale, so localScale is set back to 1 afterwards.
            instance.transform.parent = senarioContent.transform;
            instance.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void OnSenario(int senarioId)
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        // Returns without a scene change when no record has a nonzero status, and also when the
        // list is empty. The check covers all records, not just senarioId.
        if (userCharacterSenario.GetUserCharacterSenarios().FirstOrDefault(x => x.status != 0) == null) {
            return;
        }

        // primaryKey passes the clicked scenario id to the Senario scene, and prevScene is set to
        // EventLibrary.
        GameManager.gameData = new GameData()
        {
            scene = "Senario",
            primaryKey = senarioId,
            prevScene = "EventLibrary"
        };
        StartCoroutine(GameManager.LoadScene());
    }

    public void OnBack()
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        GameManager.gameData = new GameData()
        {
            scene = "Menu",
            primaryKey = 0
        };
        StartCoroutine(GameManager.LoadScene());
    }
}
