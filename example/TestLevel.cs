// The example's level, built in code as the engine would load it from a scene, and the pointer
// input a player would give. The tests build on it.
using System;
using UnityEngine;
using TouchScript.Gestures;

public static class TestLevel
{
    public const string Scene = "Level001";

    /// <summary>Registers the level as a scene and loads it.</summary>
    public static void Load(Action extra = null)
    {
        Engine.AddScene(Scene, () => { Build(); if (extra != null) extra(); });
        Engine.LoadScene(Scene);
    }

    /// <summary>A tower of two floors 2.5 apart, with the player on floor 0.</summary>
    public static void Build()
    {
        var audio = new GameObject("AudioManager");
        audio.tag = "AudioController";
        audio.AddComponent<AudioManager>();

        var managers = new GameObject("FloorManager");
        managers.tag = "FloorManager";
        managers.AddComponent<FloorManager>();

        var input = new GameObject("InputController");
        input.tag = "InputController";
        input.AddComponent<InputController>();

        var container = new GameObject("CameraContainer");
        container.tag = "CameraContainer";
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.SetParent(container.transform);
        cam.transform.localPosition = new Vector3(0, 6, -14);
        cam.transform.LookAt(new Vector3(0, 1, 0));
        container.AddComponent<DynamicCamera>();

        Floor(0);
        Floor(1).AddComponent<FlickGesture>();

        var player = new GameObject("Player", typeof(NavMeshAgent), typeof(LineRenderer), typeof(Rigidbody), typeof(BoxCollider));
        player.tag = "Player";
        // The enemies look for the player on the Enemy and Wall layers.
        player.layer = LayerMask.NameToLayer("Enemy");
        player.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1.5f, 0.5f);
        player.GetComponent<Rigidbody>().isKinematic = true;
        player.transform.SetParent(GameObject.Find("Floor0").transform);
        player.transform.localPosition = new Vector3(0, 0.75f, -3);
        var model = new GameObject("Model", typeof(Animator), typeof(PlayerAnimation));
        model.transform.SetParent(player.transform, false);
        player.AddComponent<PlayerController>().mat = new Material("Line");

        new GameObject("VegaSpark", typeof(ParticleSystem)).tag = "VegaSpark";
        new GameObject("Glove", typeof(SpriteRenderer)).tag = "Glove";
        new GameObject("DestinationMarker", typeof(Animator), typeof(DestinationMarkerController)).tag = "DestinationMarker";
    }

    /// <summary>A floor: FloorController and sound, and a 10 by 10 slab on layer Floor.</summary>
    public static GameObject Floor(int number)
    {
        var floor = new GameObject("Floor" + number);
        floor.tag = "Floor";
        floor.transform.position = new Vector3(0, number * 2.5f, 0);
        floor.AddComponent<FloorController>();
        floor.AddComponent<FloorSound>();
        var slab = new GameObject("RenderedFloor", typeof(BoxCollider));
        slab.layer = LayerMask.NameToLayer("Floor");
        slab.GetComponent<BoxCollider>().size = new Vector3(10, 0.2f, 10);
        slab.transform.SetParent(floor.transform, false);
        return floor;
    }

    public static Vector3 OnScreen(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return new Vector3(p.x, p.y, 0);
    }

    /// <summary>A short press and release at the world point.</summary>
    public static void Tap(Vector3 world)
    {
        Input.SetMousePosition(OnScreen(world));
        Input.SetMouseButton(0, true);
        Engine.Step(2);
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    /// <summary>A press at the world point moved by the screen offset over the frames, then released.</summary>
    public static void Drag(Vector3 world, Vector2 offset, int frames)
    {
        Vector3 start = OnScreen(world);
        Input.SetMousePosition(start);
        Input.SetMouseButton(0, true);
        Engine.Step();
        for (int i = 1; i <= frames; i++)
        {
            Input.SetMousePosition(start + (Vector3)(offset * ((float)i / frames)));
            Engine.Step();
        }
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    /// <summary>A quick move across the screen from the world point.</summary>
    public static void Flick(Vector3 world, float dx)
    {
        Drag(world, new Vector2(dx, 0), 4);
    }
}
