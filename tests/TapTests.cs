/*
 * Checks the tap screen, which is reached by Start on a save past the tutorial. Labels are read
 * from the Host's dump and from components found by name. Row reads one equipment row through its
 * buy button's parent, returning the level, attack, money and cost texts in that order. Each setup
 * lambda seeds money, HP, level or bought equipment in the save before the start, and that seed
 * sets the numbers the test expects.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tap screen, reached from Menu's Start past the tutorial.
/// </summary>
public class TapTests
{
    [Fact]
    public void ScreenShowsTheCharacterStateMoneyAndRows()
    {
        Host host = Play.Start(setup: () => new UserMoney().SetMoney(3));
        string screen = host.Run("click Start");

        Assert.Contains("Background: image BG_Tap1", screen);
        Assert.Contains("Bgm: plays BGM_Tap1 (loop)", screen);
        Assert.Contains("Level: \"1\"", screen);
        Assert.Contains("Hp: \"HP: 10/10\"", screen);
        Assert.Contains("Gauge: gauge 10/10", screen);
        Assert.Contains("Money: \"3\"", screen);
        Assert.Equal(("1", "0", "1", "3"), Row(host, 1));
        Assert.Equal(("1", "1", "1", "5"), Row(host, 2));
        Assert.NotNull(host.Find<Button>("BuyButton", 6));
        // Row 1 costs 3 and 3 money is held, so its button is on. Row 2 costs 5, so its button
        // stays off.
        Assert.True(host.Find<Button>("BuyButton", 1).interactable);
        Assert.False(host.Find<Button>("BuyButton", 2).interactable);
    }

    [Fact]
    public void TapDamagesEarnsAndShowsEffectsThatGoAway()
    {
        Host host = Play.Start(setup: () => new UserMoney().SetMoney(4));
        host.Run("click Start");
        Assert.False(host.Find<Button>("BuyButton", 2).interactable);

        // One tap at attack 1 takes 1 HP and earns 1 money, raising money from 4 to 5, which now
        // covers the cost of row 2.
        string screen = host.Run("click Character");

        Assert.Contains("Se: plays Voice_Hana", screen);
        Assert.Equal("Tap", host.Find<Animator>("Character").trigger);
        Assert.Contains("Hp: \"HP: 9/10\"", screen);
        Assert.Contains("Money: \"5\"", screen);
        Assert.True(host.Find<Button>("BuyButton", 2).interactable);
        Text damage = host.Find<Text>("FadeText(Clone)");
        Assert.NotNull(host.Find<ParticleSystem>("TapEffect(Clone)"));
        float y = damage.transform.position.y;
        // After five frames the damage text has risen and started to fade. After three seconds,
        // both it and the tap effect are gone.
        host.Frames(5);
        Assert.True(damage.transform.position.y > y);
        Assert.True(damage.color.a < 1);

        host.Run("wait 3");
        Assert.Null(host.Find<Text>("FadeText(Clone)"));
        Assert.Null(host.Find<ParticleSystem>("TapEffect(Clone)"));
    }

    [Fact]
    public void EmptyingHpRaisesTheLevelAndOpensItsScenario()
    {
        Host host = Play.Start(setup: () => PlayerPrefs.SetInt("USER_CHARA_HP_1", 1));
        host.Run("click Start");

        // With 1 HP the tap empties it, giving level 2 at 20/20 and opening scenario 2 at status
        // 1. The scenario screen appears only after FramesPerCommand more frames.
        string screen = host.Run("click Character", 1);
        Assert.Contains("Level: \"2\"", screen);
        Assert.Contains("Hp: \"HP: 20/20\"", screen);
        Assert.Contains("Gauge: gauge 20/20", screen);
        Assert.Equal(1, new UserCharacterSenario(Play.Hana).GetUserCharacterSenario(2).status);

        host.Frames(Host.FramesPerCommand);
        Assert.StartsWith("== scenes: Game, Senario", host.Screen());
        Assert.Contains("Bgm: plays BGM_Senario2 (loop)", host.Screen());
    }

    [Fact]
    public void BuyingTakesTheCostRaisesTheLevelAndStrengthensTaps()
    {
        Host host = Play.Start(setup: () => new UserMoney().SetMoney(5));
        host.Run("click Start");

        // Exactly 5 money pays for row 2. The row then shows level 1, attack and money each rising
        // from 1 to 2, and the next cost of 15.
        string screen = host.Run("click BuyButton 2");
        Assert.Contains("Money: \"0\"", screen);
        Assert.Contains("Audio: plays SE_Click01", screen);
        Assert.Equal(1, new UserEquipment().GetUserEquipment(2).level);
        Assert.Equal(("1", "1▶\uFE0E2", "1▶\uFE0E2", "15"), Row(host, 2));
        Assert.False(host.Find<Button>("BuyButton", 2).interactable);

        // A tap now does 2 damage and earns 2 money: HP goes from 10 to 8, and money from 0 to 2.
        screen = host.Run("click Character");
        Assert.Contains("Hp: \"HP: 8/10\"", screen);
        Assert.Contains("Money: \"2\"", screen);
    }

    [Fact]
    public void BuyingTheLastLevelShowsMaxAndDisablesTheRow()
    {
        Host host = Play.Start(setup: () =>
        {
            new UserEquipment().SetEquipmentBuy(2);
            new UserEquipment().SetEquipmentBuy(2);
            new UserMoney().SetMoney(40);
        });
        host.Run("click Start");
        // With two levels already bought, the third, costing 40, is the last. After that buy, each
        // value shows MAX and the cost shows a dash.
        Assert.Equal(("2", "2▶\uFE0E4", "2▶\uFE0E4", "40"), Row(host, 2));

        host.Run("click BuyButton 2");
        Assert.Equal(("3（MAX）", "4（MAX）", "4（MAX）", "-"), Row(host, 2));
        Assert.False(host.Find<Button>("BuyButton", 2).interactable);
    }

    [Fact]
    public void OwnedEquipmentOnePaysIdleIncomeEverySpan()
    {
        Host host = Play.Start(setup: () => new UserEquipment().SetEquipmentBuy(1));
        host.Run("click Start");
        Assert.Equal("0", host.Find<Text>("Money").text);

        // Owning equipment 1 pays 1 money for each second waited and shows the amount as fading
        // text.
        host.Run("wait 1");
        Assert.Equal("1", host.Find<Text>("Money").text);
        Assert.Equal("1", host.Find<Text>("FadeText(Clone)").text);
        host.Run("wait 1");
        Assert.Equal("2", host.Find<Text>("Money").text);
    }

    [Fact]
    public void TrialSendsASavedLevelAboveOneBackToMenuAndTheLastLevelShowsMax()
    {
        Host host = Play.Start(setup: () => PlayerPrefs.SetInt("USER_CHARA_LEVEL_1", 6));

        // Level 6 is the last level, so Start shows MAX and no HP. Under the trial, the next step
        // sends the game back to the menu.
        string screen = host.Run("click Start", 2);
        Assert.Contains("Level: \"MAX\"", screen);
        Assert.Contains("Hp: \"HP: -\"", screen);
        Assert.True(GameManager.isTrial);
        Assert.Equal("== scenes: Game, Menu", host.Run("wait 0").Split('\n')[0]);
    }

    [Fact]
    public void BackReturnsToMenu()
    {
        Host host = Play.Start();
        host.Run("click Start");

        Assert.StartsWith("== scenes: Game, Menu", host.Run("click Back"));
    }

    private static (string, string, string, string) Row(Host host, int row)
    {
        // A row's labels sit beside its buy button, so the row is found by button index and then
        // the button's parent.
        Transform box = host.Find<Button>("BuyButton", row).transform.parent;
        string Value(string name) => box.Find(name).GetComponent<Text>().text;
        return (Value("LevelValue"), Value("AttackValue"), Value("MoneyValue"), Value("CostValue"));
    }
}
