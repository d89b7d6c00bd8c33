// Test helpers: the game keeps static state, so each test body runs in its own load context with fresh
// copies of the game, the stand-ins and the start, on a fresh persistent data folder.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Isolated
{
    static readonly string[] Fresh = { "Game", "Stubs", "Player", "Game.Tests" };

    class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true) { }
        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(Fresh, name.Name) < 0) return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    /// <summary>Runs the body (a lambda without captures) in a fresh copy of the game.</summary>
    public static void Run(Action body)
    {
        // The game's own requests (postbacks, update checks) go to this machine only: to a closed port
        // unless the test starts the download server stand-in and points the proxy at it.
        HttpClient.DefaultProxy = new WebProxy("http://localhost:9");
        WebRequest.DefaultWebProxy = HttpClient.DefaultProxy;
        var context = new Context();
        try
        {
            var assembly = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
            var type = assembly.GetType(body.Method.DeclaringType.FullName, true);
            var method = type.GetMethod(body.Method.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            var target = method.IsStatic ? null : Activator.CreateInstance(type, true);
            Exception failure = null;
            // A body that hangs fails its test instead of holding up the whole run.
            var thread = new Thread(() =>
            {
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { failure = e.InnerException; }
            }, 64 * 1024 * 1024) { IsBackground = true };
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3))) throw new TimeoutException("the test body ran for more than 3 minutes");
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        }
        finally
        {
            context.Unload();
        }
    }

    const string FolderKey = "Isolated.Folder";

    /// <summary>Runs the body in another fresh copy of the game that boots on the given folder: a later launch.</summary>
    public static void Relaunch(string folder, Action body)
    {
        AppContext.SetData(FolderKey, folder);
        try { Run(body); }
        finally { AppContext.SetData(FolderKey, null); }
    }

    /// <summary>Boots the game as the start does, on the given folder, or a new persistent data folder (or the relaunch's), and runs it to the map.</summary>
    public static string BootToMap(string folder = null)
    {
        folder = Boot(folder);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600), "the map did not load");
        Host.RunFrames(90);
        return folder;
    }

    public static string Boot(string folder = null)
    {
        folder = folder ?? AppContext.GetData(FolderKey) as string ?? Path.Combine(Path.GetTempPath(), "hog-tests", Guid.NewGuid().ToString("N"));
        Host.EchoLogs = false;
        GameStart.Boot(folder);
        return folder;
    }
}
