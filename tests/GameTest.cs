using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a new run of the scene that example/ builds, with the commands a player types
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(log);
        Game.Start();
    }

    // No script threw while the test played
    public void Dispose() => Assert.DoesNotContain("Exception", log.ToString());

    protected static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Assert.Equal("", Game.Run(line));
        }
    }

    protected static GameObject Find(string name) => Engine.Objects.Last(g => g.name == name);
    protected static T Get<T>(string name) where T : class => Find(name).GetComponent<T>();
    protected static bool Shown(string name) => Find(name).activeInHierarchy;
    protected static string Count(string piece) => Get<Text>(piece + "Count").text;
    protected static GameManager GM => GameManager.gm;
    protected static BuildingControl BC => BuildingControl.bc;

    protected static void Begin(int level) => Play(level == 0 ? "click GM Begin" : "click GM SelectLevel " + level, "wait 1.1");

    // Buys a piece with the mouse at screen x, y (the camera's height at y 300), lets it go and lets it fall
    protected static GameObject Drop(string piece, float x, float y = 450)
    {
        Play($"mouse {x} {y}", "click BuildingControl Buy " + piece, "up 0", "wait 1.5");
        return Engine.Objects.LastOrDefault(g => g.name == piece);
    }

    protected static float Bottom(GameObject piece) => piece.GetComponent<Collider>().bounds.min.y;
}
