using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using FairyGUI;
using FUIFramework;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the start's scene, as a player's device would, with a fresh save folder
/// and the game server stand-in behind http_proxy; one engine per process, so tests run one at a time.
/// </summary>
public static class Play
{
    public static readonly GameServer.Server Server = new GameServer.Server();

    static Play()
    {
        int port = Server.Start(0);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    /// <summary>A new player: an empty save folder, the server's time now (or moved by offset), then the start-up runs for a while.</summary>
    public static void NewPlayer(float seconds = 2, TimeSpan offset = default)
    {
        Server.Offset = offset;
        Boot(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), seconds);
    }

    /// <summary>The same player starts the game again, keeping the save folder.</summary>
    public static void Restart(float seconds = 2)
    {
        Boot(EngineHost.SaveFolder, seconds);
    }

    static void Boot(string saveFolder, float seconds)
    {
        EngineHost.Reset();
        ReloadStatics();
        EngineHost.SaveFolder = saveFolder;
        EngineHost.Boot(GameScene.Build);
        EngineHost.Run(seconds);
    }

    /// <summary>Unity reloads the scripts' domain on each play: static fields start again from their initializers.</summary>
    static void ReloadStatics()
    {
        foreach (Type type in typeof(MainGame).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
                continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            if (type.TypeInitializer != null)
            {
                // Reflection runs a type initializer only once; a call from generated code runs it again.
                DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }
    }

    public static void Wait(float seconds)
    {
        EngineHost.Run(seconds);
    }

    /// <summary>The names of the open windows, top first.</summary>
    public static string[] Windows
    {
        get { return GRoot.inst.Windows.ConvertAll(w => w.name).ToArray(); }
    }

    public static string Top
    {
        get { return Windows[0]; }
    }

    public static T View<T>() where T : UiBase
    {
        return (T)Util.Singleton<UiManager>.Instance.GetWindow(typeof(T).Name);
    }

    /// <summary>Clicks a visible, touchable object of the topmost window holding PATH, then runs a frame.</summary>
    public static void Click(string path)
    {
        GObject target = Program.Find(path);
        Assert.True(target != null, "nothing to click at " + path + " in\n" + Program.Screen());
        target.FireClick();
        EngineHost.Frames(1);
    }

    public static GObject Get(string window, string path)
    {
        GObject obj = GRoot.inst.Windows.Find(w => w.name == window).contentPane;
        foreach (string part in path.Split('/'))
            obj = obj.asCom.GetChild(part);
        return obj;
    }

    public static void NoErrors()
    {
        Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
    }
}
