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
        Console.SetOut(writer);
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
}
