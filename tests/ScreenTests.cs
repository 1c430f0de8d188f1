/*
 * Drives whole screens through the Host with typed commands such as "click Setting" or "click
 * ClickButton 2", and checks the text dump each command returns. The dump's first line lists the
 * loaded scenes. Play.Start gives a fresh save past the tutorial unless told otherwise, and setup
 * writes save values before the start. One test instead launches the built Example program twice
 * as child processes. The children inherit the save-file variable, so the second run must continue
 * the first run's game.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs of each screen, from the start that example/ makes, by typed clicks.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// The first line of the dump lists the loaded scenes, e.g. "== scenes: Game, Tap". Game stays
    /// loaded, and the second name is the current screen.
    /// </summary>
    private static string Scenes(string screen)
    {
        return screen.Split('\n')[0];
    }

    [Fact]
    public void MenuShowsTheTrialOpensEachScreenAndKeepsOneGameScene()
    {
        Host host = Play.Start();
        Assert.Contains("TrialText: \"Trial version: level 1 only\"", host.Screen());
        Assert.True(GameManager.isTrial);

        string setting = host.Run("click Setting");
        Assert.Equal("== scenes: Game, Setting", Scenes(setting));
        Assert.Contains("Audio: plays SE_Click01", setting);
        Assert.Equal("== scenes: Game, Menu", Scenes(host.Run("click Back")));
        Assert.Equal("== scenes: Game, EventLibrary", Scenes(host.Run("click EventLibrary")));
        host.Run("click Back");
        Assert.Equal("== scenes: Game, Tap", Scenes(host.Run("click Start")));
    }

    [Fact]
    public void SettingBackReturnsAndNewGameClearsTheSave()
    {
        Host host = Play.Start(setup: () => new UserMoney().SetMoney(40));
        host.Run("click Setting");
        Assert.Equal("== scenes: Game, Menu", Scenes(host.Run("click Back")));
        host.Run("click Setting");

        // NewGame deletes the save, so the money is gone and Start opens the scenario screen, as
        // the tutorial does on a first run.
        Assert.Equal("== scenes: Game, Menu", Scenes(host.Run("click NewGame")));
        Assert.False(PlayerPrefs.HasKey("USER_MONEY"));
        Assert.Equal("== scenes: Game, Senario", Scenes(host.Run("click Start")));
    }

    [Fact]
    public void EventLibraryListsScenariosByStatusAndReplaysOne()
    {
        Host host = Play.Start(setup: () =>
        {
            UserCharacterSenario senarios = new UserCharacterSenario(Play.Hana);
            senarios.SetUserCharacterSenario(1, 2);
            senarios.SetUserCharacterSenario(2, 1);
        });
        string library = host.Run("click EventLibrary");

        string[] titles = Enumerable.Range(1, 6).Select(i => host.Find<Text>("Title", i).text).ToArray();
        Assert.Equal(new[] { "Tutorial", "First Sparring", "A Stronger Blow", "Rainy Day", "The Rival", "Full Power" }, titles);
        Button[] rows = Enumerable.Range(1, 6).Select(i => host.Find<Button>("ClickButton", i)).ToArray();
        // Status 1 shows the New badge, status 1 or 2 makes the row clickable, and status 0 leaves
        // it shut.
        Assert.Equal(new[] { false, true, false, false, false, false }, rows.Select(row => row.transform.parent.Find("New").gameObject.activeSelf));
        Assert.Equal(new[] { true, true, false, false, false, false }, rows.Select(row => row.interactable));

        string senario = host.Run("click ClickButton 2");
        Assert.Equal("== scenes: Game, Senario", Scenes(senario));
        Assert.Contains("Bgm: plays BGM_Senario2 (loop)", senario);
        // Three clicks go through the lines. The fourth click ends the scenario and returns to the
        // library, where the replayed row is no longer marked NEW.
        for (int i = 0; i < 3; i++)
        {
            host.Run("click");
        }
        library = host.Run("click");
        Assert.Equal("== scenes: Game, EventLibrary", Scenes(library));
        Assert.DoesNotContain("New: \"NEW\"", library);
        Assert.Equal("== scenes: Game, Menu", Scenes(host.Run("click Back")));
    }

    [Fact]
    public void ASecondStartContinuesTheSavedGame()
    {
        Play.NewSave();
        // The save starts in the tutorial: six clicks finish it on Tap, and then two taps at
        // attack 1 leave HP at 8/10 and money at 2.
        string first = RunProgram("click Start\n" + string.Concat(Enumerable.Repeat("click\n", 6)) + "click Character\nclick Character\n");
        Assert.Contains("Money: \"2\"", first);

        string second = RunProgram("click Start\n");
        // Only the dump after the last command matters, so the output is cut at the last scenes
        // header.
        second = second.Substring(second.LastIndexOf("== scenes"));
        Assert.Equal("== scenes: Game, Tap", Scenes(second));
        Assert.Contains("Hp: \"HP: 8/10\"", second);
        Assert.Contains("Money: \"2\"", second);
    }

    private static string RunProgram(string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using Process program = Process.Start(start);
        program.StandardInput.Write(input);
        // Closing stdin gives the program end of input after its last command.
        program.StandardInput.Close();
        string output = program.StandardOutput.ReadToEnd();
        program.StandardError.ReadToEnd();
        program.WaitForExit();
        return output;
    }
}
