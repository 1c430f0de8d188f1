/*
 * Runs the scenario screen through the Host and checks it after each click. It covers the
 * first-start tutorial, how each line types out, the pictures and sounds a line brings in, event
 * images, and the end, which records the scenario as seen and returns to the screen the scenario
 * came from. Scenarios are reached by Start while the tutorial is on, by a row of the event
 * library, or by emptying HP on Tap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The scenario screen: the tutorial, its lines and pictures, and its end.
/// </summary>
public class SenarioTests
{
    [Fact]
    public void TutorialRunsOnTheFirstStartOnlyAndEndsOnTheTapScreen()
    {
        Host host = Play.Start(tutorial: true);

        Assert.StartsWith("== scenes: Game, Senario", host.Run("click Start"));
        // Starting the tutorial opens scenario 1 and records Tap as the screen to return to.
        Assert.Equal(("Senario", 1, "Tap"), (GameManager.gameData.scene, GameManager.gameData.primaryKey, GameManager.gameData.prevScene));
        string screen = "";
        for (int i = 0; i < 6; i++)
        {
            screen = host.Run("click");
        }

        Assert.StartsWith("== scenes: Game, Tap", screen);
        Assert.False(GameManager.IsTutorial());
        // The tutorial flag is now off, so Start leads straight to Tap.
        host.Run("click Back");
        Assert.StartsWith("== scenes: Game, Tap", host.Run("click Start"));
    }

    [Fact]
    public void LinesTypeOutAndShowTheirPicturesAndSounds()
    {
        Host host = Play.Start(setup: () => new UserCharacterSenario(Play.Hana).SetUserCharacterSenario(5, 1));
        host.Run("click EventLibrary");

        string screen = host.Run("click ClickButton 5");
        string typed = host.Find<Text>("Message").text;
        Assert.True(typed.Length > 0 && typed.Length < "Who is that watching us?".Length);
        Assert.Contains("Title: \"Hana\"", screen);
        Assert.Contains("Bgm: plays BGM_Senario5 (loop)", screen);
        Assert.Contains("Se: plays SE_Talk", screen);
        Assert.Contains("Background: image BG_Street", screen);
        Assert.Contains("CharacterImage(Clone): image Hana_Normal\n", screen);
        Assert.Contains("CharacterImage(Clone): image Kuro_Normal (alpha 0.5)", screen);
        RectTransform kuro = host.Find<RectTransform>("CharacterImage(Clone)", 2);
        Assert.Equal((150f, 300f), (kuro.localPosition.x, kuro.sizeDelta.x));
        // Half a second more types at least ten more characters, but not the whole line.
        host.Run("wait 0.5");
        Assert.InRange(host.Find<Text>("Message").text.Length, typed.Length + 10, "Who is that watching us?".Length - 1);

        // A click in the middle of a line shows all of it. The next click brings a line with a new
        // sound and Hana's rage picture in place of the normal one.
        Assert.Contains("Message: \"Who is that watching us?\"", host.Run("click"));
        screen = host.Run("click");
        Assert.Contains("Se: plays SE_Shock", screen);
        Assert.Contains("CharacterImage(Clone): image Hana_Rage\n", screen);
        Assert.DoesNotContain("Hana_Normal", screen);
    }

    [Fact]
    public void EventLinesShowTheirImages()
    {
        Host host = Play.Start(tutorial: true);
        host.Run("click Start");
        host.Run("click");

        // The second click reaches a line that shows an event image and no character picture.
        string screen = host.Run("click");
        Assert.Contains("EventImage(Clone): image Event1_Coins", screen);
        Assert.Contains("Se: plays SE_Coin", screen);
        Assert.DoesNotContain("CharacterImage(Clone)", screen);
    }

    [Fact]
    public void EndMarksTheScenarioSeenAndReturnsToThePreviousScreen()
    {
        // Starting with 1 HP, the first tap empties it, raises the level and opens scenario 2, and
        // three clicks then read its lines.
        Host host = Play.Start(setup: () => PlayerPrefs.SetInt("USER_CHARA_HP_1", 1));
        host.Run("click Start");
        host.Run("click Character");
        for (int i = 0; i < 3; i++)
        {
            host.Run("click");
        }

        // The fourth click, given a count of 1, ends the scenario: its status becomes 2, and
        // gameData is the shipped GameData1 asset again with Tap as its scene. The screen itself
        // changes only after one more frame.
        host.Run("click", 1);
        Assert.Equal(2, new UserCharacterSenario(Play.Hana).GetUserCharacterSenario(2).status);
        Assert.Same(Resources.Load("GameData/GameData1"), GameManager.gameData);
        Assert.Equal(("Tap", 1), (GameManager.gameData.scene, GameManager.gameData.primaryKey));
        host.Frames(1);
        Assert.StartsWith("== scenes: Game, Tap", host.Screen());
    }
}
