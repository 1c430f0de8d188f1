/*
 * Checks CsvHelper's mapping of rows to characters and two engine jobs that run each frame: a
 * component that spins its object, and a guid reference that finds an object in another additively
 * loaded scene. Each scene test goes through Load, which resets the shared engine, registers a
 * builder for a scene, loads that scene and runs one zero-second frame. Frames then moves time
 * forward in equal steps. The engine state is shared, so the assembly attribute turns off parallel
 * test runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineJobsTests
{
    [Fact]
    public void CharacterMapperReadsCsvRowsIntoCharacters()
    {
        using CsvReader csv = new CsvReader(new StringReader("Name,Hp,Atk,Def\nHana,10,3,2\nKuro,12,4,1\n"), CultureInfo.InvariantCulture);
        csv.Context.RegisterClassMap<CharacterMapper>();

        CharacterController.Character[] characters = csv.GetRecords<CharacterController.Character>().ToArray();

        Assert.Equal(2, characters.Length);
        Assert.Equal(("Hana", 10, 3, 2), (characters[0].Name, characters[0].Hp, characters[0].Atk, characters[0].Def));
        Assert.Equal(("Kuro", 12, 4, 1), (characters[1].Name, characters[1].Hp, characters[1].Atk, characters[1].Def));
    }

    [Fact]
    public void AutoRotateTurnsByRotationTimesElapsedTime()
    {
        CFX_AutoRotate rotate = null;
        // The builder runs during the load, so rotate is already assigned when Load returns.
        Load("Spin", () => rotate = new GameObject("Spinner").AddComponent<CFX_AutoRotate>());
        rotate.rotation = new Vector3(0, 90, 0);

        Frames(4, 0.25f);

        // Four frames of a quarter second at 90 degrees a second: 90 degrees about y.
        Assert.Equal(MathF.Sin(MathF.PI / 4), rotate.transform.rotation.y, 3);
        Assert.Equal(MathF.Cos(MathF.PI / 4), rotate.transform.rotation.w, 3);
    }

    [Fact]
    public void CrossSceneReferenceTurnsTheLoadedTargetAndFollowsItsReplacement()
    {
        Guid guid = Guid.NewGuid();
        TestCrossScene test = null;
        GameObject target = null;
        Load("Holder", () => test = new GameObject("Holder").AddComponent<TestCrossScene>());
        test.crossSceneReference.guid = guid;
        SceneManager.Register("Target", () =>
        {
            target = new GameObject("Target");
            target.AddComponent<Renderer>();
            target.AddComponent<GuidComponent>().guid = guid;
        });

        // Before Target loads, the guid matches no object, so the holder must not turn.
        Frames(2, 0.5f);
        Assert.Equal(0f, test.transform.rotation.y);

        SceneManager.LoadScene("Target", LoadSceneMode.Additive);
        Frames(2, 0.5f);
        float turned = test.transform.rotation.y;
        Assert.True(turned > 0);
        Assert.Equal(turned, target.transform.rotation.y, 4);

        GameObject first = target;
        // One frame lets the destroy take effect, and the two frames after it must leave the
        // holder's angle unchanged.
        UnityEngine.Object.Destroy(first);
        Frames(1, 0.5f);
        float stopped = test.transform.rotation.y;
        Frames(2, 0.5f);
        Assert.Equal(stopped, test.transform.rotation.y, 4);

        SceneManager.UnloadSceneAsync("Target");
        // Reloading runs the builder again, so target becomes a new object with the same guid, and
        // the reference has to find that new object.
        SceneManager.LoadScene("Target", LoadSceneMode.Additive);
        Frames(3, 0.5f);
        Assert.NotSame(first, target);
        Assert.True(target.transform.rotation.y > 0);
        Assert.True(test.transform.rotation.y > stopped);
    }

    private static void Load(string scene, Action build)
    {
        Engine.Reset();
        SceneManager.Register(scene, build);
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        // A zero-second frame starts the scene before the test edits its fields, without moving
        // time forward.
        Engine.RunFrame(0);
    }

    private static void Frames(int count, float seconds)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(seconds);
        }
    }
}
