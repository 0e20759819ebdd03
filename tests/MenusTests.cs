/*
 * Scene-level tests for the menus, the level picker, navigation, sound options and the store. Each
 * test registers scene builders with Engine.AddScene and loads a scene. It then drives the scene
 * with simulated input, frame steps or direct calls and checks the objects it built. Every object
 * built through Tag is recorded by name in the static made registry, so the short helpers C, P, On
 * and Label can reach components without searching the scene. Expected values are compared as
 * space-joined strings through Is and Posted, so booleans read as True or False and counts as
 * plain numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using Xunit;

/// <summary>Splash, settings, sound, the level picker, navigation and the store.</summary>
public class MenusTests
{
    /// <summary>
    /// Name-to-object registry filled only by Tag. A later object with the same name overwrites the
    /// earlier entry, so after a scene reload the helpers see the newest objects.
    /// </summary>
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
    /// <summary>
    /// Scene list handed to ReadSceneNames on the Nav object. Index 4 is Level012, which is why
    /// loadLevel(4) is expected to show the label 12.
    /// </summary>
    static readonly string[] Levels = { "LevelPicker", "Level001", "Level002", "Level009", "Level012", "Level002003", "KaspersCam1" };

    /// <summary>
    /// xUnit builds a fresh instance for every test, so the engine and the shared static registry
    /// are cleared before each one.
    /// </summary>
    public MenusTests() { Engine.Reset(); made.Clear(); }

    static T C<T>(string name) { return made[name].GetComponent<T>(); }
    static Transform P(string name) { return made[name].transform; }
    static bool On(string name) { return made[name].activeSelf; }
    static string Label(string name) { return C<Text>(name).text; }
    static string Scene { get { return Application.loadedLevelName; } }
    static LevelPicker Nav { get { return C<LevelPicker>("Nav"); } }
    /// <summary>
    /// Counts posted events per name, in argument order. For example, if A was posted twice and B
    /// once, Posted("A", "B") returns "2 1".
    /// </summary>
    static string Posted(params string[] names) { return string.Join(" ", names.Select(n => AkSoundEngine.PostedEvents.Count(e => e.name == n))); }
    static void Is(string expected, params object[] parts) { Assert.Equal(expected, string.Join(" ", parts)); }
    /// <summary>
    /// Advances one engine step after the load, so assertions see the scene after its first step
    /// rather than straight after construction.
    /// </summary>
    static void Load(string scene) { Engine.LoadScene(scene); Engine.Step(); }
    /// <summary>
    /// Runs the action, then steps two frames by default so that reactions to it have run.
    /// </summary>
    static void Then(Action act, int frames = 2) { act(); Engine.Step(frames); }
    static void Escape() { Then(() => Input.PressKey("escape"), 1); }

    static GameObject Make(string name, Transform parent = null, params Type[] types) { return Tag(name, "Untagged", parent, types); }

    /// <summary>
    /// SetParent with worldPositionStays false keeps local values as set afterwards. The object is
    /// registered under its name, replacing any earlier one.
    /// </summary>
    static GameObject Tag(string name, string tag, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        return made[name] = go;
    }

    /// <summary>
    /// Minimal level that the other builders extend. It holds a tagged audio manager, a main camera
    /// 20 units back on z, the input controller, a Nav object carrying the navigation components
    /// with the Levels list, and the level-name and timer labels.
    /// </summary>
    static void LevelScene()
    {
        Tag("AudioManager", "AudioController", null, typeof(AudioManager));
        Tag("Camera", "MainCamera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -20);
        Tag("InputController", "InputController", null, typeof(InputController));
        Make("Nav", null, typeof(ReadSceneNames), typeof(LevelPicker), typeof(GameUIController), typeof(LoadLevels));
        C<ReadSceneNames>("Nav").scenes = Levels;
        Make("LevelName", null, typeof(Text), typeof(GUILevelName));
        Make("Timer", null, typeof(Text), typeof(GUTimer));
    }

    /// <summary>
    /// Adds the gameplay input targets (floor flick, HUD raycaster) and a canvas. The canvas holds
    /// the settings manager, the submenus, each tagged with its own name, and the credits with
    /// their scrolling text.
    /// </summary>
    static void SettingsScene()
    {
        LevelScene();
        Make("Floor", null, typeof(FlickGesture));
        Make("HUD", null, typeof(GraphicRaycaster));
        Transform canvas = Make("Canvas", null, typeof(GraphicRaycaster)).transform;
        Make("Settings", canvas, typeof(SettingsManager));
        foreach (string t in new[] { "SettingsMenu", "FacebookMenu", "TwitterMenu", "YoutubeMenu", "LevelFinished", "ThankYouScreen", "openSettingsInLevelPicker" })
            Tag(t, t, canvas);
        Make("Text", Tag("Credits", "Credits", canvas, typeof(CreditsController)).transform, typeof(ScrollCreditsText));
        // The credits text starts at y -200. SettingsMenu expects it between -175 and -165 after
        // the credits have been open for sixty frames.
        P("Text").localPosition = new Vector3(0, -200, 0);
    }

    /// <summary>Loads the 3D picker: six thumbnails 13 apart on a scrolling tower, the buy canvas with its yellow zone.</summary>
    static void Picker(int lastLevelFinished)
    {
        // The pref is written before Load, so it is already in place when the picker scene starts.
        Engine.AddScene("LevelPicker", PickerScene);
        PlayerPrefs.SetInt("LastLevelFinished", lastLevelFinished);
        Load("LevelPicker");
    }

    static void PickerScene()
    {
        LevelScene();
        var tower = Make("Tower", null, typeof(BoxCollider), typeof(SimplePanGesture), typeof(FlickGesture)).transform;
        // The tall collider lets pans anywhere along the column hit the tower.
        C<BoxCollider>("Tower").size = new Vector3(40, 1000, 1);
        C<SimplePanGesture>("Tower").ProjectionNormal = Vector3.forward;
        Tag("LightBeam", "LightBeam").transform.position = new Vector3(0, 13, 0);
        Make("Planet", null, typeof(PlanetParallax)).transform.position = new Vector3(5, 200, 10);
        var drag = Make("Picker", null, typeof(CameraDrag), typeof(Swipenputs)).GetComponent<CameraDrag>();
        C<Swipenputs>("Picker").MessageTarget = Make("Target");
        // The LevelPickerLocks test expects buttons 0 to 2 open and 3 to 5 locked with these
        // settings and LastLevelFinished 3.
        drag.lastfreeLevel = 3;
        drag.buyMenuOffset = 6;
        // Four material pairs only. Locked(i) matches the material named Locked plus i % 4, so
        // buttons 4 and 5 use Locked0 and Locked1.
        for (int k = 0; k < 4; k++) { drag.lockedMaterials[k] = new Material("Locked" + k); drag.unlockMaterials[k] = new Material("Open" + k); }
        for (int i = 0; i < 6; i++)
        {
            var b = Tag("Button" + i, "LevelButton", tower, typeof(BoxCollider), typeof(Animator), typeof(LevelThumbnails), typeof(UpdatePrisonerVisuals));
            b.layer = LayerMask.NameToLayer("LevelButton");
            // Thumbnails sit 13 units apart on the tower. With Picker(3), Button2 (local y 26) is
            // expected level with the light beam at y 13, so the tower has moved down 13.
            b.transform.localPosition = new Vector3(0, 13 * i, 0);
            b.GetComponent<BoxCollider>().size = Vector3.one * 4;
            var thumb = b.GetComponent<LevelThumbnails>();
            thumb.levelName = "Level00" + (i + 1);
            // Only Button1 has no prisoners, so its first icon (Icon10) is expected inactive.
            thumb.prisonerCount = i == 1 ? 0 : 3;
            Make("Model" + i, b.transform, typeof(MeshRenderer));
            // Icons are named Icon plus the button index plus the icon index, so Icon00 is the
            // first icon of button 0.
            Transform ui = Make("UI" + i, b.transform).transform, icons = Make("Icons" + i, Make("Prisoners" + i, ui).transform).transform;
            for (int k = 0; k < 3; k++) Make("Icon" + i + k, icons, typeof(Button));
            Tag("Number" + i, "LevelNumber", ui, typeof(Text), typeof(Button), typeof(Image));
        }
        drag.lastFreeLevelGO = made["Button2"];
        // The yellow tap zone sits 1 unit in front of the buy canvas, on the tower, so it moves
        // with the scroll.
        Make("YellowZone", Tag("BuyCanvas", "WorldUI", tower).transform, typeof(BoxCollider), typeof(TapGesture), typeof(UnlockZoneController));
        P("YellowZone").localPosition = new Vector3(0, 0, -1);
        Tag("Confirm", "ConformationScreen");
        // The scroller is added last, once the tower's children are in place.
        tower.gameObject.AddComponent<LevelPickerScroller>();
    }

    /// <summary>
    /// A button counts as locked only when its thumbnail script and number text are both disabled
    /// and every material on its model is the locked material for slot i % 4.
    /// </summary>
    static bool Locked(int i)
    {
        return !C<LevelThumbnails>("Button" + i).enabled && !C<Text>("Number" + i).enabled
            && C<MeshRenderer>("Model" + i).materials.All(m => m.name == "Locked" + i % 4);
    }

    [Fact]
    public void Splash()
    {
        // The splash waits loadLevelAfter seconds before moving on when there is no input.
        Engine.AddScene("GameSplash", () => Make("Splash", null, typeof(SplashScreenController)).GetComponent<SplashScreenController>().loadLevelAfter = 2);
        Engine.AddScene("Story", () => { });
        Engine.AddScene("LevelPicker", () => Make("Start", null, typeof(StartStory)));
        Load("GameSplash");
        // One began touch during the splash leads to Story within three steps. The touch list is
        // emptied afterwards so later frames see no input.
        Then(() => Input.SetTouches(new Touch { phase = TouchPhase.Began }), 3);
        Input.SetTouches();
        Assert.Equal("Story", Scene);
        // Loading the picker with StartStory present is expected to land back in Story.
        Then(() => Load("LevelPicker"));
        Assert.Equal("Story", Scene);
        // Timed path with no touch: the splash is still showing at 2.9 s and the picker is loaded
        // by 3.2 s.
        Engine.LoadScene("GameSplash");
        Engine.RunFor(2.9f);
        Assert.Equal("GameSplash", Scene);
        Engine.RunFor(0.3f);
        Assert.Equal("LevelPicker", Scene);
    }

    [Fact]
    public void SettingsMenu()
    {
        Engine.AddScene("Level009", SettingsScene);
        Engine.AddScene("LevelPicker", SettingsScene);
        Load("Level009");
        var menu = C<SettingsManager>("Settings");
        // Snapshot of the menu visibility and the four input paths. Escape should show the menu
        // and disable every gameplay input except the canvas raycaster.
        Func<object[]> state = () => new object[] { On("SettingsMenu"), C<FlickGesture>("Floor").enabled, C<GraphicRaycaster>("HUD").enabled,
            C<InputController>("InputController").enabled, C<GraphicRaycaster>("Canvas").enabled };
        Escape();
        Is("True False False False True", state());
        // Each submenu hides the settings menu, and Escape returns to it. Sixty frames give the
        // credits time to scroll.
        foreach (Action open in new Action[] { menu.enableCredits, menu.enableFacebook, menu.enableTwitter, menu.enableYoutube })
        {
            Then(open, 60);
            Assert.False(On("SettingsMenu"));
            Escape();
            Assert.True(On("SettingsMenu"));
        }
        Is("False False False False", On("Credits"), On("FacebookMenu"), On("TwitterMenu"), On("YoutubeMenu"));
        Assert.InRange(P("Text").localPosition.y, -175f, -165f);
        Escape();
        // A second Escape closes settings and brings every input back.
        Is("False True True True True", state());

        // Going on from Level009 shows the thank-you screen. The first Escape only hides it, and
        // the second Escape quits.
        Then(Nav.nextLevel);
        Assert.True(On("ThankYouScreen"));
        Escape();
        Is("False False", On("ThankYouScreen"), Application.QuitCalled);
        Escape();
        Assert.True(Application.QuitCalled);
        Load("LevelPicker");
        Assert.False(On("ThankYouScreen"));
    }

    /// <summary>
    /// Builds a slider with Back, Fill and Area children and a value label under Area/Handle, named
    /// name plus Label so that Label("MusicLabel") reads it.
    /// </summary>
    static Slider Slider(string name)
    {
        Make(name, null, typeof(Slider));
        foreach (string part in new[] { "Back", "Fill", "Area" }) Make(name + part, P(name));
        Make(name + "Label", Make(name + "Handle", P(name + "Area")).transform, typeof(Text));
        return C<Slider>(name);
    }

    [Fact]
    public void SoundAndOptions()
    {
        Engine.AddScene("Level001", () =>
        {
            LevelScene();
            var options = Make("Options", null, typeof(OptionsSoundController)).GetComponent<OptionsSoundController>();
            options.musicSlider = Slider("Music");
            options.SFXSlider = Slider("SFX");
        });
        // The saved SFX volume is set before loading. The expected values show it feeds both the
        // SFX label and the Volume_SFX RTPC, while music shows its default of 100.
        PlayerPrefs.SetFloat("Volume_SFX", 40);
        Load("Level001");
        var opt = C<OptionsSoundController>("Options");
        Is("Stop_Music_1 Play_Music_1", AkSoundEngine.PostedEvents.Select(e => e.name).ToArray());
        Is("40 100 40", Label("SFXLabel"), Label("MusicLabel"), AkSoundEngine.RTPCValues["Volume_SFX"]);
        // The slider runs from 0 to 1 and is shown and stored times 100. For example, 0.37 gives
        // 37 in the label, the pref and the RTPC.
        opt.musicSlider.value = 0.37f;
        opt.onChangeMusic();
        Is("37 37 37", Label("MusicLabel"), Mathf.RoundToInt(PlayerPrefs.GetFloat("Volume_Music")), Mathf.RoundToInt(AkSoundEngine.RTPCValues["Volume_Music"]));

        opt.ToggleMusicOn();
        // Totals include the Stop_Music_1 posted on load, so the toggle adds one stop and one
        // click.
        Is("2 1", Posted("Stop_Music_1", "Play_MenuClickSounds"));
        opt.ToggleSoundOn();
        opt.ToggleMusicOn();
        // With sound switched off, turning music back on adds a Play_Music_1 but no further click.
        Is("1 2 1", Posted("Stop_All", "Play_Music_1", "Play_MenuClickSounds"));
        opt.ToggleSoundOn();
        opt.ToggleSoundOn();
        // Switching sound on and off again together posts StopAllExcept once.
        Is("1", Posted("StopAllExcept"));
    }

    [Fact]
    public void LevelPickerLocks()
    {
        // Two prisoners saved for Level001 make the first two of Button0's three icons
        // interactable.
        PlayerPrefs.SetInt("PrisonersLevel001", 2);
        Picker(3);
        for (int i = 0; i < 6; i++) Assert.Equal(i >= 3, Locked(i));
        Assert.Equal(P("Button2").position.y, P("LightBeam").position.y, 3);
        Is("True True False False", C<Button>("Icon00").interactable, C<Button>("Icon01").interactable, C<Button>("Icon02").interactable, On("Icon10"));

        Engine.AddScene("LevelSelect", () =>
        {
            var panel = Make("Panel", null, typeof(RectTransform)).GetComponent<RectTransform>();
            for (int i = 0; i < 4; i++)
            {
                Tag("UIButton" + i, "LevelButton", panel, typeof(RectTransform), typeof(Button)).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100 * i);
                Tag("Lock" + i, "LockedLevel", Make("Content" + i, P("UIButton" + i)).transform, typeof(Image));
            }
            var bc = Make("Buttons", null, typeof(RectTransform), typeof(ButtonController)).GetComponent<ButtonController>();
            bc.panel = panel;
            bc.center = C<RectTransform>("Buttons");
            bc.spaceship = Make("Spaceship");
            // With lastLevelFinished 2, the first three list buttons are expected enabled with
            // their lock images hidden.
            bc.lastLevelFinished = 2;
        });
        Engine.LoadScene("LevelSelect");
        Engine.Step(10);
        RectTransform list = C<RectTransform>("Panel");
        for (int i = 0; i < 4; i++) Assert.Equal(i < 3, C<Button>("UIButton" + i).enabled && !C<Image>("Lock" + i).enabled);
        C<ButtonController>("Buttons").StartDrag();
        // Buttons are 100 apart. Released at -180, the list is expected to settle at -200.
        Then(() => list.anchoredPosition = new Vector2(0, -180), 1);
        Then(C<ButtonController>("Buttons").EndDrag, 120);
        Assert.Equal(-200f, list.anchoredPosition.y, 1);
    }

    [Fact]
    public void PaidLevels()
    {
        Engine.AddScene("Level003", LevelScene);
        Picker(3);
        // Runs twice to show that the confirm screen can be reopened after
        // DisableConformationScreen hides it.
        for (int pass = 0; pass < 2; pass++)
        {
            Assert.False(On("Confirm"));
            TestLevel.Tap(P("YellowZone").position);
            Assert.True(On("Confirm"));
            C<CameraDrag>("Picker").DisableConformationScreen();
        }
        Load("Level003");
        // Going on from Level003 returns to the picker with the confirm screen and the buy canvas
        // open, and level 3 still locked.
        Then(Nav.nextLevel);
        Is("True True True", On("Confirm"), On("BuyCanvas"), Locked(3));
        // Buying unlocks level 3 only, closes both screens and brings Button3 level with the light
        // beam.
        C<CameraDrag>("Picker").BuySequence();
        Is("False False False True", On("Confirm"), On("BuyCanvas"), Locked(3), Locked(4));
        Assert.Equal(P("Button3").position.y, P("LightBeam").position.y, 3);
    }

    [Fact]
    public void LevelPickerScrolling()
    {
        Picker(2);
        // With LastLevelFinished 2, the tower starts at -26, two thumbnail steps down.
        Assert.Equal(-26f, P("Tower").localPosition.y, 3);
        Then(() => Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(0, -480) }), 1);
        Then(() => Input.SetTouches(new Touch { phase = TouchPhase.Ended }), 1);
        Then(() => Input.SetTouches(), 60);
        Assert.Equal(13f, P("Target").position.y, 2);

        // Opening and closing the thumbnail menu toggles the animator flag and plays the picker
        // click each time.
        C<LevelThumbnails>("Button2").ToggleMenu();
        bool opened = C<Animator>("Button2").GetBool("OpenMenu");
        C<LevelThumbnails>("Button2").ToggleMenu();
        Is("True False 2", opened, C<Animator>("Button2").GetBool("OpenMenu"), Posted("Play_LevelpickerClick"));
        TestLevel.Drag(P("Button2").position, new Vector2(100, 0), 20);
        Assert.InRange(P("Button2").eulerAngles.y, 300f, 359f);

        // Drags from a fixed screen point, then lets the tower settle for two seconds before
        // measuring.
        Action<float, int> pan = (dy, frames) => { TestLevel.Drag(new Vector3(10, -5, 0), new Vector2(0, dy), frames); Engine.RunFor(2); };
        pan(-100, 30);
        Assert.InRange(P("Tower").localPosition.y, -70f, -55f);
        Assert.True(P("Planet").position.y < 199);
        pan(-160, 40); // released while the list still moves
        // Settles at -117, which is nine thumbnail steps of 13.
        Assert.Equal(-117f, P("Tower").localPosition.y, 1);
        // A large upward pan is expected to stop at 225 rather than follow the full drag.
        pan(1000, 90);
        Assert.Equal(225f, P("Tower").localPosition.y, 1);
    }

    [Fact]
    public void LevelNavigationAndHud()
    {
        foreach (string level in Levels) Engine.AddScene(level, LevelScene);
        Load("Level001");
        Then(Nav.nextLevel);
        Is("Level002 2", Scene, Label("LevelName"));
        Engine.RunFor(1);
        // The timer label shows "Time: " followed by Time.time with two decimals.
        Assert.Equal("Time: " + Time.time.ToString("F2"), Label("Timer"));
        GameObject nav = made["Nav"];
        Then(Nav.restartLevel);
        // Unity's equality makes a destroyed object compare equal to null, so this checks that the
        // old Nav was destroyed and the same scene reloaded.
        Assert.True(nav == null && Scene == "Level002");
        Then(() => Nav.loadLevel("Level002003"));
        // A combined scene name is shown as 2-3.
        Assert.Equal("2-3", Label("LevelName"));
        Then(() => Nav.loadLevel(4));
        Assert.Equal("12", Label("LevelName"));
        Then(Nav.nextLevel);
        Is("LevelPicker 0", Scene, Label("LevelName"));
        Nav.OpenURL("https://example.org");
        Assert.Equal("https://example.org", Application.OpenedURLs.Single());
        Then(C<LoadLevels>("Nav").loadCamera1);
        Assert.Equal("KaspersCam1", Scene);
        Then(C<GameUIController>("Nav").backToMenu);
        Assert.Equal("LevelPicker", Scene);
    }

    [Fact]
    public void EditorStore()
    {
        Engine.AddScene("LevelPicker", () => Make("Store", null, typeof(Store)));
        Load("LevelPicker");
        Assert.True(On("Store"));
        // Unlocking hides the store, and the expected state after reloading shows the unlock
        // persists.
        C<Store>("Store").unlockEditor();
        Assert.False(On("Store"));
        Load("LevelPicker");
        Assert.False(On("Store"));
    }

    [Fact]
    public void SoundRules_RepeatWithinTimeBetweenDroppedMusicOnlyWhileMusicOn()
    {
        Engine.AddScene("Level001", LevelScene);
        Load("Level001");
        var am = C<AudioManager>("AudioManager");
        // The teleport is triggered at 0, 0.2 and 0.6 s with a 0.5 s minimum gap. The trigger at
        // 0.2 s falls inside the gap, so two posts are expected.
        foreach (float wait in new[] { 0.2f, 0.4f, 0f }) { am.TriggerEvent("Play_ColorTeleport", 0.5f); Engine.RunFor(wait); }
        // musicOn is written before the music trigger, so the trigger runs with music switched
        // off.
        PlayerPrefs.SetInt("musicOn", 0);
        am.TriggerEvent("Play_Music_1");
        Is("2 1", Posted("Play_ColorTeleport", "Play_Music_1"));
    }
}
