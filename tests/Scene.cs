using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays scenes through the player and captures what they print.</summary>
public static class Scene
{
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
