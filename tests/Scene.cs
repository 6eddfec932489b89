using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays scenes through the player and captures what they print.</summary>
public static class Scene
{
    /// <summary>The child down a path of names joined by '/', or null.</summary>
    public static Transform Child(this Transform parent, string path)
    {
        Transform current = parent;
        foreach (string name in path.Split('/'))
        {
            current = current?.Cast<Transform>().FirstOrDefault(t => t.name == name);
        }
        return current;
    }

    /// <summary>The children of a transform, in order.</summary>
    public static Transform[] Children(this Transform parent)
    {
        return parent.Cast<Transform>().ToArray();
    }

    /// <summary>The first active object of that name in the scene.</summary>
    public static GameObject Named(string name)
    {
        return Engine.AllGameObjects().First(g => g.activeInHierarchy && g.name == name);
    }

    /// <summary>Runs the player with these arguments, unpaced, and returns its output.</summary>
    public static string Play(params string[] args)
    {
        return Capture(() => Assert.Equal(0, Player.Run(args, false)));
    }

    /// <summary>Runs the action with standard output captured.</summary>
    public static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(writer));
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }

    /// <summary>A new, empty scene.</summary>
    public static void New()
    {
        Engine.Reset();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame();
    }

    /// <summary>Runs frames, giving background work time, until the condition holds (10 s at most).</summary>
    public static void Until(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "timed out waiting");
            Engine.RunFrame();
            System.Threading.Thread.Sleep(2);
        }
    }
}
