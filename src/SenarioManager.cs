/*
 * Plays one scenario asset chosen by the current game data's primary key. Start loads it from
 * Resources, starts looping background music and shows the first entry. Each entry shown by
 * SetNextSenarioData sets the message, background, speaker title, sound effect and child images,
 * and Update then reveals the message one character at a time and moves on with a left click. A
 * click while text is still appearing shows the whole message at once. After the last entry,
 * EndSenario switches in the next game data, records the character's scenario state and loads the
 * next scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SenarioManager : MonoBehaviour
{
    public GameData gameData;
    [SerializeField] public Senario senario;

    [SerializeField] private Text senarioTitle;
    [SerializeField] private Text senarioText;
    [SerializeField] private AudioSource senarioBgm;
    [SerializeField] private AudioSource senarioSe;
    [SerializeField] private Image background;
    [SerializeField] private GameObject senarioObject;
    [SerializeField] private GameObject characterImage;
    [SerializeField] private GameObject eventImage;
    // セリフの表示がすべて完了しているかのフラグ
    public bool IsCompleteDisplayText => (Time.time > displayStartTime + timeUntilDisplay);
    private SenarioData senarioData;
    /// <summary>
    /// Holds the id of the next entry to show, not the one on screen; entries are found by their id
    /// field, starting at 1.
    /// </summary>
    private int senarioDataId = 1;
    private string message = string.Empty;
    // 文字の表示を開始した時間
    private float displayStartTime = 1f;
    // 現在の文字数
    private int lastUpdateCharacter = -1;
    // テキストを完了させるのに必要な時間
    private float timeUntilDisplay = 0;
    // 1文字の表示にかかる時間
    private float intervalForCharacterDisplay = 0.05f;

    private void Start()
    {
        gameData = GameManager.gameData;
        Debug.Log($"Senarios/Senario{gameData.primaryKey}");
        senario = (Senario)Resources.Load($"Senarios/Senario{gameData.primaryKey}");
        senarioBgm.clip = senario.bgm;
        senarioBgm.loop = true;
        senarioBgm.volume = 0.05f;
        senarioBgm.Play();
        SetNextSenarioData();
    }

    private void Update()
    {
        if (IsCompleteDisplayText)
            {
                // マウスの左クリックで次のセリフへ
                if (Input.GetMouseButtonDown(0))
                {
                    // Compares by reference with the list's last element, so the scenario ends
                    // only when the entry on screen is that exact object.
                    if (senarioData == senario.senarioDatas.Last())
                    {
                        EndSenario();
                    }
                    // senarioDataId was already advanced past the shown line, so this loads the
                    // next id only while ids run no higher than the entry count; ids are assumed
                    // to be numbered 1..Count.
                    if (senarioDataId <= senario.senarioDatas.Count)
                    {
                        SetNextSenarioData();
                    }
                }
            }
            else
            {
                // マウスの左クリックでメッセージの最後まで一気に表示
                if (Input.GetMouseButtonDown(0))
                {
                    timeUntilDisplay = 0;
                }
            }

            // 経過時間が想定表示時間の何%か確認して、全体の文字数をかけて今何文字目まで表示すればいいか求める
            int displayCharacterCount = timeUntilDisplay > 0 ? (int)(Mathf.Clamp01((Time.time - displayStartTime) / timeUntilDisplay) * message.Length) : message.Length;
            // 表示文字数が前回の表示文字数と異なっていたら更新
            if (displayCharacterCount != lastUpdateCharacter)
            {
                // Example: a 20-character message takes 20 × 0.05 = 1 second; 0.5 seconds in,
                // Clamp01 gives 0.5 and 10 characters show. When timeUntilDisplay is 0 the full
                // length is used, which also avoids dividing by zero.
                senarioText.text = message.Substring(0, displayCharacterCount);

                lastUpdateCharacter = displayCharacterCount;
            }
    }
    //  シナリオパーツを取得
    private void SetNextSenarioData()
    {
        // Matches on each entry's id, not its list position, so the list order does not decide the
        // order of play.
        senarioData = senario.senarioDatas.FirstOrDefault(x => x.id == senarioDataId);
        message = senarioData.message;
        background.sprite = senarioData.background;
        SetSenarioTitle();
        SetSenarioObject();
        senarioSe.clip = senarioData.se;
        senarioSe.Play();
        // 予想表示時間を算出
        timeUntilDisplay = message.Length * intervalForCharacterDisplay;
        // 文字の表示を開始した時間を取得
        displayStartTime = Time.time;
        // 最終表示文字数を0に戻す
        lastUpdateCharacter = -1;
        // 文字列が更新されたのでセリフのIndexを1つ進めておく
        senarioDataId++;
    }
    //  ストーリーに応じたオブジェクトの生成
    private void SetSenarioObject()
    {
        // Removes the previous entry's images; Destroy takes effect at the end of the frame, so
        // the old children still exist while the new ones are added.
        foreach (Transform child in senarioObject.transform)
        {
            Destroy(child.gameObject);
        }

        // Only STAND and EVENT entries create images; any other type leaves the container empty.
        switch (senarioData.type)
        {
            case SENARIO_TYPE.STAND:
                SetCharacter();
                break;
            case SENARIO_TYPE.EVENT:
                SetEvent();
                break;
            default:
                break;
        }
    }
    //  タイトルを主人公に設定
    private void SetSenarioTitle()
    {
        // When several packs are marked main the last one's name is used; when none is, the
        // previous title stays.
        foreach (var characterPack in senarioData.characterPacks)
        {
            if (characterPack.isMain)
            {
                senarioTitle.text = characterPack.character.name;
            }
        }
    }
    //  キャラ画像の設定
    private void SetCharacter()
    {
        foreach (var characterPack in senarioData.characterPacks)
        {
            GameObject gameObject = Instantiate(characterImage);
            // First throws if the character has no image of the pack's type.
            CharacterImage currentCharacterImage = characterPack.character.characterImages.First(x =>x.type == characterPack.type);
            gameObject.GetComponent<Image>().sprite = currentCharacterImage.image;
            gameObject.GetComponent<RectTransform>().sizeDelta = currentCharacterImage.size;
            gameObject.GetComponent<RectTransform>().localPosition = characterPack.position;
            // The main speaker is drawn fully opaque and every other character at half alpha.
            if (characterPack.isMain)
            {
                senarioTitle.text = characterPack.character.name;
                gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            }
            // With worldPositionStays false, the size and localPosition set above are kept
            // relative to the container.
            gameObject.transform.SetParent(senarioObject.transform, false);
        }
    }
    //  イベント画像の設定
    private void SetEvent()
    {
        foreach (var eventPack in senarioData.eventPacks)
        {
            GameObject gameObject = Instantiate(eventImage);
            gameObject.GetComponent<Image>().sprite = eventPack.image;
            gameObject.GetComponent<RectTransform>().sizeDelta = eventPack.size;
            gameObject.GetComponent<RectTransform>().localPosition = eventPack.position;
            gameObject.transform.SetParent(senarioObject.transform, false);
        }
    }
    //  シナリオ終了
    private void EndSenario()
    {
        // Stops Update, so clicks while the next scene loads don't end the scenario again.
        enabled = false;
        //  ゲームデータの更新
        GameManager.gameData = this.senario.nextGameData;
        //  チュートリアルの場合は終了させる
        if (GameManager.IsTutorial())
        {
            GameManager.EndTutorial();
        }
        // キャラクターのシナリオ済み情報の登録
        var userCharacterSenario = new UserCharacterSenario(senario.character);
        // Uses the gameData field captured in Start, so the key is that of the scenario just
        // played, not of the newly assigned game data.
        userCharacterSenario.SetUserCharacterSenario(gameData.primaryKey, 2);
        //  前の画面があったら
        if (gameData.prevScene != null)
        {
            //  前に戻るためにシーンを上書きする
            GameManager.gameData.scene = gameData.prevScene;
        }
        //  シーンの読み込みへ
        StartCoroutine(GameManager.LoadScene());
    }
}
