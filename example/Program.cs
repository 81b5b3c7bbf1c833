using System;
using System.IO;
using UnityEngine;
using LuaFramework;

/// <summary>
/// The Android host activity stand-in: prints what the app tells the host, answers network status 1
/// and holds no local data.
/// </summary>
public class HostActivity
{
    public int NativeApi(string json)
    {
        Console.WriteLine("host NativeApi " + json);
        return 1;
    }

    public string MsgToMsg(string json)
    {
        Console.WriteLine("host MsgToMsg " + json);
        return null;
    }

    public void OnActionCallBack(int code, string des)
    {
        Console.WriteLine("host OnActionCallBack " + code + " " + des);
    }
}

public class UnityPlayerHost
{
    public static HostActivity currentActivity = new HostActivity();
}

/// <summary>
/// The start: sets the paths, registers the host activity, builds the scene the code expects and
/// runs frames; each line on standard input is what the host does.
/// </summary>
public static class Program
{
    public static GameObject BuildScene(string dataFolder, string apiurl)
    {
        dataFolder = Path.GetFullPath(dataFolder);
        string home = AppDomain.CurrentDomain.BaseDirectory;
        Application.dataPath = dataFolder;
        Application.persistentDataPath = dataFolder;
        Application.temporaryCachePath = Path.Combine(dataFolder, "cache");
        Application.streamingAssetsPath = Path.Combine(home, "StreamingAssets");
        Directory.CreateDirectory(Application.temporaryCachePath);
        BuildObjects(apiurl);
        return GameObject.Find("Root");
    }

    /// <summary>Kept apart from the path settings: the app's static paths are read when this is compiled.</summary>
    static void BuildObjects(string apiurl)
    {
        if (apiurl != null) SourceManager.apiurl = apiurl;
        AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", new UnityPlayerHost());

        GameObject camera = new GameObject("ARCamera");
        camera.AddComponent<HiAREngineBehaviour>();
        camera.AddComponent<TartgetDynamic>();
        new GameObject("UnityAPI").AddComponent<UnityAPI>();
        GameObject root = new GameObject("Root");
        new GameObject("m_GyroScene").transform.SetParent(root.transform);
        new GameObject("m_StaticScene").transform.SetParent(root.transform);
        root.AddComponent<CUnityRoot>();
    }

    /// <summary>Runs frames until RecoController exists (Main() has run); false when it never did.</summary>
    public static bool Start()
    {
        return EngineHost.RunUntil(() => RecoController.instance != null, 600);
    }

    public static void Command(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "api": GameObject.Find("UnityAPI").GetComponent<UnityAPI>().API(arg); break;
            case "see": HiAREngine.See(arg); break;
            case "lose": HiAREngine.Lose(arg); break;
            case "pause": EngineHost.Pause(true); break;
            case "resume": EngineHost.Pause(false); break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                EngineHost.RunFrame();
                Input.ReleaseKey(KeyCode.Escape);
                break;
            case "frames": EngineHost.RunUntil(() => false, int.Parse(arg)); return;
            case "": return;
            default: Console.WriteLine("unknown command: " + line); return;
        }
        EngineHost.RunFrames(3);
    }

    public static int Main(string[] args)
    {
        BuildScene(args.Length > 0 ? args[0] : "data", args.Length > 1 ? args[1] : null);
        if (!Start())
        {
            Console.WriteLine("start failed: Main() did not run");
            return 1;
        }
        Console.WriteLine("started: " + RecoController.instance.m_iReco.GetType().Name);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Command(line); }
            catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
        }
        EngineHost.Quit();
        return 0;
    }
}
