/*
 * Checks the save-backed rules on the shipped data: character level and HP, equipment totals,
 * money, scenario status and the tutorial flag. xUnit builds a new RulesTests for each test, and
 * its constructor calls Play.NewSave, so every test here starts on an empty save. Play also starts
 * the game for the screen tests, running setup against that save before the Host is created.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the screens rest on, on the shipped data.
/// </summary>
public class RulesTests
{
    private readonly Character hana;

    public RulesTests()
    {
        Play.NewSave();
        hana = Play.Hana;
    }

    [Fact]
    public void CharacterLevelStartsFullRisesWhenHpIsEmptiedAndStopsAtTheLast()
    {
        UserCharacterLevel user = new UserCharacterLevel(hana);
        Assert.Equal((1, 10, 10), (user.level, user.hp, user.maxHp));

        // At level 1 with 10 HP, an attack of 9 leaves 1 HP. The next attack of 5 empties it, so
        // the level rises to 2 and HP refills to the new maximum of 20 instead of going below
        // zero.
        user.SetAttack(9);
        Assert.Equal((1, 1), (user.level, user.hp));
        user.SetAttack(5);
        Assert.Equal((2, 20, 20), (user.level, user.hp, user.maxHp));
        Assert.Equal(1, new UserCharacterSenario(hana).GetUserCharacterSenario(2).status);
        Assert.Equal(0, new UserCharacterSenario(hana).GetUserCharacterSenario(3).status);
        Assert.Equal((2, 20), (new UserCharacterLevel(hana).level, new UserCharacterLevel(hana).hp));

        // Level 6 is written straight to the save. The assertions show it is the last level: an
        // overkill attack changes neither the level nor HP.
        PlayerPrefs.SetInt("USER_CHARA_LEVEL_1", 6);
        UserCharacterLevel last = new UserCharacterLevel(hana);
        last.SetAttack(1000);
        Assert.True(last.IsLastCharacterLevel());
        Assert.Equal((6, 20), (last.level, last.hp));
    }

    [Fact]
    public void EquipmentStartsAtOneSkipsEquipmentOneAndAddsBoughtLevels()
    {
        UserEquipment user = new UserEquipment();
        Assert.Equal((1, 1), (user.GetUserEquipmentAttack(), user.GetUserEquipmentMoney()));

        // Buying equipment 1 adds to neither total.
        user.SetEquipmentBuy(1);
        Assert.Equal((1, 1), (user.GetUserEquipmentAttack(), user.GetUserEquipmentMoney()));

        user.SetEquipmentBuy(2);
        user.SetEquipmentBuy(2);
        user.SetEquipmentBuy(3);
        Assert.Equal(2, user.GetUserEquipment(2).level);
        Assert.Equal((1 + 2 + 3, 1 + 2 + 2), (user.GetUserEquipmentAttack(), user.GetUserEquipmentMoney()));
    }

    [Fact]
    public void SavedValuesDefaultAndPersist()
    {
        Assert.Equal(0, new UserCharacterSenario(hana).GetUserCharacterSenario(4).status);
        Assert.All(new UserCharacterSenario(hana).GetUserCharacterSenarios(), senario => Assert.Equal(0, senario.status));

        UserMoney money = new UserMoney();
        money.SetMoney(12);
        money.UseMoney(5);
        Assert.Equal(7, new UserMoney().money);

        Assert.True(GameManager.IsTutorial());
        GameManager.EndTutorial();
        Assert.False(GameManager.IsTutorial());
    }
}

/// <summary>
/// A new save in a file of its own for each test, and the start.
/// </summary>
internal static class Play
{
    /// <summary>
    /// The tap screen's character in the shipped data.
    /// </summary>
    public static Character Hana => ((Tap)Resources.Load("Tap/Tap1")).character;

    public static void NewSave()
    {
        // A new temp file on each call keeps the saves of different tests apart, and clearing
        // gameData drops data held from an earlier test.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        GameManager.gameData = null;
    }

    /// <summary>
    /// Starts the game on a new save, past the tutorial unless asked; setup runs before the start.
    /// </summary>
    public static Host Start(bool tutorial = false, Action setup = null)
    {
        NewSave();
        if (!tutorial)
        {
            GameManager.EndTutorial();
        }
        setup?.Invoke();
        return new Host();
    }
}
