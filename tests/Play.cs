using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes with a temporary PlayerPrefs file and the download counter on loopback,
/// reached through HTTP_PROXY as the README's start command does.
/// </summary>
public abstract class Play
{
    protected static readonly string prefs = Path.GetTempFileName();
    protected static TcpListener server = AppSystem.Start(0);
    protected static readonly int port = ((IPEndPoint)server.LocalEndpoint).Port;

    static Play()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        Program.Setup();
    }

    /// <summary>A fresh start of the app with these stored "key\tvalue" lines, on the menu after half a second.</summary>
    protected static void Menu(params string[] stored)
    {
        File.WriteAllLines(prefs, stored);
        GameManager.isMultiplayer = false;
        Engine.Play("Menu");
        Engine.Run(0.5f);
    }

    protected static void Game(params string[] stored)
    {
        Menu(stored);
        Do("click Singleplayer", "wait 1");
    }

    protected static void Do(params string[] commands) => commands.ToList().ForEach(Program.Command);
    protected static GameObject Find(string name) => Engine.Find(name);
    protected static bool Shown(string name) => Engine.Find(name) != null;
    protected static string TextOf(string name) => Find(name).GetComponent<Text>().text;
    protected static Image ImageOf(string name) => Find(name).GetComponent<Image>();
    protected static int Logged(string text) => Engine.log.Count(l => l.Contains(text));
    protected static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");
    protected static Car_Features Car => GameManager.instance.Car;
}
