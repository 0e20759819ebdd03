// The example start: plays the engine's part for one short run of the test level.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        TestLevel.Load();
        // Engine.Step runs one frame, so every awake behaviour has had its Start and a first
        // Update before the starting position is printed.
        Engine.Step();
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Transform upper = GameObject.Find("Floor1").transform;
        Console.WriteLine("Player starts at " + player.transform.position);

        Vector3 target = new Vector3(3, 0.1f, -4);
        Console.WriteLine("Tap on the player's floor at " + target);
        TestLevel.Tap(target);
        // At the fixed frame time of 1/60 second, three seconds come to 180 frames, and each one
        // runs Update, coroutines and the fixed steps that fall due.
        Engine.RunFor(3);
        Console.WriteLine("Player is at " + player.transform.position);

        Console.WriteLine("Flick the upper floor to the right");
        // The flick starts 0.1 above the upper floor's position and 3 units toward negative z from
        // it.
        TestLevel.Flick(upper.position + new Vector3(0, 0.1f, -3), 120);
        Engine.RunFor(2);
        Console.WriteLine("Upper floor turned to " + upper.localEulerAngles.y + " degrees");

        Console.WriteLine("Sounds posted: " + string.Join(", ", AkSoundEngine.PostedEvents.Select(e => e.name)));
    }
}
