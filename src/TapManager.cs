/*
 * Runs the tap screen of an idle clicker. Start loads the Tap asset chosen by
 * GameManager.gameData.primaryKey, reads saved progress through the UserCharacterLevel, UserMoney
 * and UserEquipment helpers, and builds the HUD and the equipment rows. Each tap, and each timed
 * idle payout, deals damage and grants money. Both then redraw the HUD and call
 * RefreshEquipmentList so that buy buttons follow the new balance. OnEquipment spends money on the
 * next equipment level. Scene changes always go the same way: write a new GameData to
 * GameManager.gameData, then start GameManager.LoadScene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TapManager : MonoBehaviour
{
    /// <summary>
    /// Its GameObject's AudioSource plays the click sound in OnBack and OnEquipment.
    /// </summary>
    public GuidReference m_guidReference;
    [SerializeField] public Canvas parentCanvas;
    [SerializeField] public AudioLibrary audioLibrary;
    public GameData gameData;
    public int characterId;
    /// <summary>
    /// Seconds between idle payouts; AutoTapCoroutine waits this long before each OnAutoTap call.
    /// </summary>
    public float span;

    [SerializeField] private Image background;
    [SerializeField] private GameObject characterObject;
    [SerializeField] private Animator characterAnimator;
    [SerializeField] private Button senarioButton;
    [SerializeField] private GameObject viewUI;
    /// <summary>
    /// Parent of the equipment rows. SetEquipmentList fills it, and RefreshEquipmentList reads each
    /// child back as a row.
    /// </summary>
    [SerializeField] private GameObject equipmentContent;
    [SerializeField] private GameObject equipmentList;
    /// <summary>
    /// Row template cloned once per equipment entry. Each clone needs children named
    /// EquipmentParam, Equipment, LevelValue, AttackValue, MoneyValue, CostValue and BuyButton.
    /// </summary>
    [SerializeField] private GameObject equipmentBox;
    [SerializeField] private Text level;
    [SerializeField] private Text hp;
    [SerializeField] private Text money;
    [SerializeField] private Slider gauge;
    [SerializeField] private AudioSource tapBgm;
    [SerializeField] private AudioSource tapSe;
    [SerializeField] private ParticleSystem tapEffect;
    /// <summary>
    /// Template for floating numbers. Each clone is activated explicitly and parented under viewUI.
    /// </summary>
    [SerializeField] private Text fadeText;

    private List<CharacterLevel> characterLevels;
    private UserCharacterLevel userCharacterLevel;
    private UserCharacterSenario userCharacterSenario;
    private UserMoney userMoney;
    private UserEquipment userEquipment;

    /// <summary>
    /// Screen asset loaded in Start. It supplies the BGM, the background sprite and the Character
    /// whose levels and voice are used here.
    /// </summary>
    private Tap tap;

    // Start is called before the first frame update
    void Start()
    {
        // In tutorial mode the scenario scene with id 1 is queued, with "Tap" as the previous
        // scene. Start still runs to its end in this frame.
        if (GameManager.IsTutorial())
        {
            gameData = new GameData() { scene = "Senario", primaryKey = 1, prevScene = "Tap" };
            GameManager.gameData = gameData;
            StartCoroutine(GameManager.LoadScene());
        }

        // Replaces any inspector value with the asset at Resources/Audios/AudioLibrary.
        audioLibrary = (AudioLibrary)Resources.Load("Audios/AudioLibrary");
        gameData = GameManager.gameData;
        // For example, primaryKey 3 loads Resources/Tap/Tap3.
        tap = (Tap)Resources.Load(string.Format("Tap/Tap{0}", gameData.primaryKey));

        // 音楽再生
        tapBgm.clip = tap.bgm;
        tapBgm.loop = true;
        tapBgm.volume = 0.05f;
        tapBgm.Play();

        // These helpers read saved state from PlayerPrefs. Level and HP are seeded on the first
        // visit.
        userCharacterLevel = new UserCharacterLevel(tap.character);
        userCharacterSenario = new UserCharacterSenario(tap.character);
        userMoney = new UserMoney();
        userEquipment = new UserEquipment();

        // トライアルだった場合はレベル1のみプレイ可能。
        if (GameManager.isTrial && userCharacterLevel.level > 1)
        {
            gameData = new GameData() { scene = "Menu", primaryKey = 0 };
            GameManager.gameData = gameData;
            StartCoroutine(GameManager.LoadScene());
        }

        // The rows are built before the idle loop starts, because each payout refreshes them.
        SetUI();
        StartCoroutine(AutoTapCoroutine());
    }

    /// <summary>
    /// Loops for as long as this behaviour runs its coroutines. The first payout comes only after
    /// one full span.
    /// </summary>
    IEnumerator AutoTapCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(span);
            OnAutoTap();
        }
    }

    /// <summary>
    /// Only equipment id 1 gives idle income. At owned level 0 (not bought) nothing happens.
    /// Otherwise the payout is the money of the Equipment1 level entry matching the owned level; at
    /// owned level 2 it pays that entry's money.
    /// </summary>
    public void OnAutoTap()
    {
        UserEquipmentData userEquipmentMoney = userEquipment.GetUserEquipment(1);
        if (userEquipmentMoney.level == 0)
        {
            return;
        }
        Equipment equipment = (Equipment)Resources.Load("Equipment/Equipment1");
        int money = 0;
        EquipmentLevel equipmentLevelMoney = equipment.equipmentLevels.FirstOrDefault(x => x.level == userEquipmentMoney.level);
        money += equipmentLevelMoney.money;

        // Floating payout text at a random local spot, x in [-500, -200] and y in [-400, 200]
        // under viewUI.
        Text autoMoney = Instantiate(fadeText);
        autoMoney.gameObject.SetActive(true);
        autoMoney.color = Color.yellow;
        autoMoney.text = money + "";
        // Assigning transform.parent keeps world placement, so the local position and scale are
        // set afterwards.
        autoMoney.transform.parent = viewUI.transform;
        autoMoney.transform.localPosition = new Vector3(Random.Range(-500f, -200f), Random.Range(-400f, 200f), 0);
        autoMoney.transform.localScale = new Vector3(1, 1, 1);

        // The balance label is rewritten from userMoney.money after the update, then the rows are
        // refreshed against the new balance.
        userMoney.SetMoney(money);
        this.money.text = string.Format("{0}", userMoney.money);
        RefreshEquipmentList();

    }

    /// <summary>
    /// Draws the HUD from loaded state. At the last character level it shows MAX, hides HP and
    /// leaves the gauge unchanged; otherwise the gauge range is maxHp and its value is the current
    /// hp.
    /// </summary>
    private void SetUI()
    {
        background.sprite = tap.background;

        level.text = string.Format("{0}", userCharacterLevel.level);
        if (userCharacterLevel.IsLastCharacterLevel())
        {
            level.text = "MAX";
            hp.text = "HP: -";
        }
        else
        {
            level.text = string.Format("{0}", userCharacterLevel.level);
            hp.text = string.Format("HP: {0}/{1}", userCharacterLevel.hp, userCharacterLevel.maxHp);
            gauge.maxValue = userCharacterLevel.maxHp;
            gauge.value = userCharacterLevel.hp;
        }
        money.text = string.Format("{0}", userMoney.money);

        // Builds the rows from scratch, unlike the in-place refresh used after each tap.
        SetEquipmentList();
    }

    /// <summary>
    /// Handles one tap. It plays the character voice and animation, then computes damage and money
    /// from the equipment totals. It spawns floating texts and a particle at the tap point, applies
    /// damage and money, redraws the HUD, and on a level-up may open a scenario.
    /// </summary>
    public void OnTap()
    {
        tapSe.PlayOneShot(tap.character.tapVoice);
        characterAnimator.SetTrigger("Tap");

        // The screen mouse position is turned into parentCanvas-local coordinates through the
        // canvas camera, so the effects appear under the pointer.
        var ipos = Input.mousePosition;
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, ipos, parentCanvas.worldCamera, out pos);

        int attack = userEquipment.GetUserEquipmentAttack();
        int money = userEquipment.GetUserEquipmentMoney();
        // Level before damage, compared after SetAttack to detect a level-up.
        int level = userCharacterLevel.level;

        Text tapText = Instantiate(fadeText);
        tapText.gameObject.SetActive(true);
        tapText.text = attack + "";
        tapText.transform.parent = viewUI.transform;
        tapText.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        tapText.transform.localScale = new Vector3(1, 1, 1);

        Text moneyText = Instantiate(fadeText);
        moneyText.gameObject.SetActive(true);
        moneyText.color = Color.yellow;
        moneyText.text = money + "";
        moneyText.transform.parent = viewUI.transform;
        // The money text sits 50 units right of and above the damage text.
        moneyText.transform.localPosition = new Vector3(pos.x + 50, pos.y + 50, 0);
        moneyText.transform.localScale = new Vector3(1, 1, 1);

        ParticleSystem particleSystem = Instantiate(tapEffect);
        particleSystem.gameObject.SetActive(true);
        particleSystem.transform.parent = viewUI.transform;
        particleSystem.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        // Scaled 100 on x and y relative to viewUI.
        particleSystem.transform.localScale = new Vector3(100, 100, 1);
        particleSystem.Play();

        // SetAttack may lower hp, raise the level and save both. The HUD code below repeats
        // SetUI's rules so it shows the result.
        userCharacterLevel.SetAttack(attack);
        userMoney.SetMoney(money);

        if (userCharacterLevel.IsLastCharacterLevel())
        {
            this.level.text = "MAX";
            hp.text = "HP: -";
        }
        else
        {
            this.level.text = string.Format("{0}", userCharacterLevel.level);
            hp.text = string.Format("HP: {0}/{1}", userCharacterLevel.hp, userCharacterLevel.maxHp);
            gauge.maxValue = userCharacterLevel.maxHp;
            gauge.value = userCharacterLevel.hp;
        }
        this.money.text = string.Format("{0}", userMoney.money);
        RefreshEquipmentList();

        if (level != userCharacterLevel.level) // レベルが上がったのでイベントシーン
        {
            // Looks up the new level's entry. senarioId 0 means no scenario is tied to that level.
            CharacterLevel characterLevel = tap.character.characterLevels.FirstOrDefault(x => x.level == userCharacterLevel.level); // シナリオチェック
            if (characterLevel.senarioId != 0)
            {
                // Opens the scenario with that id, with "Tap" as the previous scene.
                gameData = new GameData() { scene = "Senario", primaryKey = characterLevel.senarioId, prevScene = "Tap" };
                GameManager.gameData = gameData;
                StartCoroutine(GameManager.LoadScene());
            }
        }
    }

    /// <summary>
    /// Plays the click sound, then queues the Menu scene with primaryKey 0.
    /// </summary>
    public void OnBack()
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        // Picks the entry named SE_Click01 from the library loaded in Start.
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        gameData = new GameData() { scene = "Menu", primaryKey = 0 };
        GameManager.gameData = gameData;
        StartCoroutine(GameManager.LoadScene());
    }

    /// <summary>
    /// Buys the next level of one equipment: the entry at owned level + 1, so level 1 when owned
    /// level is 0. Its cost goes to UseMoney, then SetEquipmentBuy records the purchase. First
    /// throws if that entry does not exist; rows at max level have their button disabled.
    /// </summary>
    public void OnEquipment(int equipmentId)
    {
        AudioSource audioSource = m_guidReference.gameObject.GetComponent<AudioSource>();
        audioSource.clip = audioLibrary.audios.FirstOrDefault(x => x.name == "SE_Click01").audioClip;
        audioSource.Play();

        Equipment equipment = (Equipment)Resources.Load(string.Format("Equipment/Equipment{0}", equipmentId));
        UserEquipmentData userEquipmentData = userEquipment.GetUserEquipment(equipmentId);
        EquipmentLevel equipmentLevel = equipment.equipmentLevels.First(x => x.level == (userEquipmentData.level + 1));

        userMoney.UseMoney(equipmentLevel.cost);
        userEquipment.SetEquipmentBuy(equipmentId);
        money.text = string.Format("{0}", userMoney.money);
        RefreshEquipmentList();
    }

    /// <summary>
    /// Clears the old rows, then adds one row per entry from GetUserEquipments, in that order.
    /// </summary>
    public void SetEquipmentList()
    {
        foreach (Transform n in equipmentContent.transform)
        {
            // Destroy takes effect at the end of the frame.
            Destroy(n.gameObject);
        }

        foreach (UserEquipmentData equipmentData in userEquipment.GetUserEquipments())
        {
            Equipment equipment = (Equipment)Resources.Load(string.Format("Equipment/Equipment{0}", equipmentData.equipmentId));

            GameObject equipmentBox_ = Instantiate(equipmentBox);
            // Stores the id and level on the row so RefreshEquipmentList can match the row to its
            // data later.
            EquipmentParam equipmentParam = equipmentBox_.transform.Find("EquipmentParam").GetComponent<EquipmentParam>();
            equipmentParam.equipmentId = equipmentData.equipmentId;
            equipmentParam.level = equipmentData.level;
            equipmentBox_.transform.Find("Equipment").GetComponent<Image>().sprite = equipment.image;
            var levelValue = equipmentBox_.transform.Find("LevelValue");
            var attackValue = equipmentBox_.transform.Find("AttackValue");
            var moneyValue = equipmentBox_.transform.Find("MoneyValue");
            var costValue = equipmentBox_.transform.Find("CostValue");
            var equipmentAction = equipmentBox_.transform.Find("BuyButton");

            // Unbought equipment (level 0) shows level 1's stats and cost. The button is enabled
            // and wired only if affordable; otherwise it keeps the template's state.
            if (equipmentData.level == 0)
            {
                EquipmentLevel equipmentLevel = equipment.equipmentLevels.FirstOrDefault(x => x.level == 1);
                levelValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.level);
                attackValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.attack);
                moneyValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.money);
                costValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.cost);
                if (userMoney.money >= equipmentLevel.cost)
                {
                    equipmentAction.GetComponent<Button>().interactable = true;
                    equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                }
            }
            else
            {
                EquipmentLevel equipmentLevel = equipment.equipmentLevels.FirstOrDefault(x => x.level == (equipmentData.level));
                // The last entry of equipmentLevels is treated as the maximum level.
                EquipmentLevel equipmentLast = equipment.equipmentLevels.LastOrDefault();
                // At max, values get the （MAX） suffix, cost shows "-" and the button is disabled.
                if (equipmentLevel.level == equipmentLast.level)
                {
                    levelValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.level);
                    attackValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.attack);
                    moneyValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.money);
                    costValue.GetComponent<Text>().text = "-";
                    equipmentAction.GetComponent<Button>().interactable = false;
                    equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                    equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                }
                else
                {
                    // Shows the current value ▶ the next level's value, with U+FE0E asking for the
                    // text form of ▶. For example, attack 5 now and 8 next reads "5▶8", and the
                    // cost shown is the next level's.
                    EquipmentLevel equipmentLevelAfter = equipment.equipmentLevels.FirstOrDefault(x => x.level == (equipmentData.level + 1));
                    levelValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.level);
                    attackValue.GetComponent<Text>().text = string.Format("{0}▶\uFE0E{1}", equipmentLevel.attack, equipmentLevelAfter.attack);
                    moneyValue.GetComponent<Text>().text = string.Format("{0}▶\uFE0E{1}", equipmentLevel.money, equipmentLevelAfter.money);
                    costValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevelAfter.cost);

                    if (userMoney.money >= equipmentLevelAfter.cost)
                    {
                        equipmentAction.GetComponent<Button>().interactable = true;
                        equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                    }
                }
            }

            // Parented after setup. Scale is reset because assigning parent keeps world scale.
            equipmentBox_.transform.parent = equipmentContent.transform;
            equipmentBox_.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Updates the existing rows in place. Each row is matched to its data by the equipmentId
    /// stored in EquipmentParam. Every branch clears listeners before adding one, so a button never
    /// gathers duplicate handlers, and unaffordable buttons are explicitly disabled.
    /// </summary>
    public void RefreshEquipmentList()
    {
        List<UserEquipmentData> userEquipmentDatas = userEquipment.GetUserEquipments();
        foreach (Component n in equipmentContent.transform)
        {
            var equipmentParam = n.transform.Find("EquipmentParam");
            var equipmentParamCmp = equipmentParam.GetComponent<EquipmentParam>();
            var levelValue = n.transform.Find("LevelValue");
            var attackValue = n.transform.Find("AttackValue");
            var moneyValue = n.transform.Find("MoneyValue");
            var costValue = n.transform.Find("CostValue");
            var equipmentAction = n.transform.Find("BuyButton");
            // First throws if a row's id has no entry in the current equipment data.
            UserEquipmentData equipmentData = userEquipmentDatas.First(x => x.equipmentId == equipmentParamCmp.equipmentId);
            Equipment equipment = (Equipment)Resources.Load(string.Format("Equipment/Equipment{0}", equipmentData.equipmentId));

            if (equipmentData.level == 0)
            {
                EquipmentLevel equipmentLevel = equipment.equipmentLevels.FirstOrDefault(x => x.level == 1);
                levelValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.level);
                attackValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.attack);
                moneyValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.money);
                costValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.cost);
                if (userMoney.money >= equipmentLevel.cost)
                {
                    equipmentAction.GetComponent<Button>().interactable = true;
                    equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                    equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                }
                else
                {
                    equipmentAction.GetComponent<Button>().interactable = false;
                    equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                    equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                }
            }
            else
            {
                EquipmentLevel equipmentLevel = equipment.equipmentLevels.FirstOrDefault(x => x.level == (equipmentData.level));
                EquipmentLevel equipmentLast = equipment.equipmentLevels.LastOrDefault();
                if (equipmentLevel.level == equipmentLast.level)
                {
                    levelValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.level);
                    attackValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.attack);
                    moneyValue.GetComponent<Text>().text = string.Format("{0}（MAX）", equipmentLevel.money);
                    costValue.GetComponent<Text>().text = "-";
                    equipmentAction.GetComponent<Button>().interactable = false;
                    equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                    equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                }
                else
                {
                    EquipmentLevel equipmentLevelAfter = equipment.equipmentLevels.FirstOrDefault(x => x.level == (equipmentData.level + 1));
                    levelValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevel.level);
                    attackValue.GetComponent<Text>().text = string.Format("{0}▶\uFE0E{1}", equipmentLevel.attack, equipmentLevelAfter.attack);
                    moneyValue.GetComponent<Text>().text = string.Format("{0}▶\uFE0E{1}", equipmentLevel.money, equipmentLevelAfter.money);
                    costValue.GetComponent<Text>().text = string.Format("{0}", equipmentLevelAfter.cost);

                    if (userMoney.money >= equipmentLevelAfter.cost)
                    {
                        equipmentAction.GetComponent<Button>().interactable = true;
                        equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                        equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                    }
                    else
                    {
                        equipmentAction.GetComponent<Button>().interactable = false;
                        equipmentAction.GetComponent<Button>().onClick.RemoveAllListeners();
                        equipmentAction.GetComponent<Button>().onClick.AddListener(() => OnEquipment(equipmentData.equipmentId));
                    }
                }
            }

            // Saves the refreshed level on the row for the next refresh.
            equipmentParamCmp.level = equipmentData.level;
        }
    }
}
