/*
 * Tests for tutorial subtitles, localised settings texts and sprites, the story comic and the
 * typewriter intro, each run on a fresh engine. Each test builds a scene from plain GameObjects
 * with Make and then drives it. It taps or calls menu methods, advances time with Engine.Step or
 * Engine.RunFor, and reads the resulting Text, sprite names, PlayerPrefs, posted sound events or
 * loaded scene name. The entry-door tests share the static subtitle field, which
 * LevelWithEntryDoor sets while the level loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tutorial subtitles, localisation, and the story and its language.</summary>
public class SubtitlesTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one and no scene
    /// or time carries over from an earlier test.
    /// </summary>
    public SubtitlesTests() { Engine.Reset(); }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the child's local transform, so a new child
    /// sits at its parent's origin until a test moves it.
    /// </summary>
    static GameObject Make(string name, string tag = null, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The one-second default is why the tests wait 1.1 s: that is just past the message's
    /// lifetime.
    /// </summary>
    static TutorialMessage Msg(string text, float duration = 1f)
    {
        return new TutorialMessage { message = text, duration = duration };
    }

    /// <summary>
    /// Static so the load callback can hand it back; every call of LevelWithEntryDoor overwrites it
    /// with the new level's Text.
    /// </summary>
    static Text subtitle;

    /// <summary>The level with a tutorial canvas, a roof and an entry door on floor 0; returns the door.</summary>
    static GameObject LevelWithEntryDoor(System.Action<GameObject> events)
    {
        GameObject door = null;
        TestLevel.Load(() =>
        {
            var canvas = Make("TutorialCanvas", "TutorialCanvas");
            canvas.AddComponent<TutorialManager>();
            subtitle = Make("Subtitle", null, canvas).AddComponent<Text>();
            var roof = Make("Roof", "Roof");
            Make("roof", null, Make("RoofMeshParent", null, roof)).AddComponent<Animator>();

            door = Make("EntryDoor", "Transition", GameObject.Find("Floor0"));
            door.layer = LayerMask.NameToLayer("Module");
            door.transform.localPosition = new Vector3(3, 1, 0);
            door.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            Make("InteractionPoint", null, door).transform.localPosition = new Vector3(0, -0.25f, -1);
            Make("InsidePoint", null, door);
            Make("DoorMesh", null, door).AddComponent<Animator>();
            door.AddComponent<Dumbledoors>().exit = false;
            events(door);
        });
        // One step runs before the door is returned, so the scene has had a frame before any tap.
        Engine.Step();
        return door;
    }

    static void TapDoor(GameObject door) { TestLevel.Tap(door.transform.position); }

    [Fact]
    public void TappingEntryDoorShowsItsFailMessagesInOrderAndCycles()
    {
        // Two fail messages show one per tap. After the 1 s duration the subtitle is cleared to
        // empty, and the third tap wraps back to the first message.
        GameObject door = LevelWithEntryDoor(d =>
        {
            var ce = d.AddComponent<ClickEvent>();
            ce.playOnFail = true;
            ce.tutorialMessages = new[] { Msg("This is the way in."), Msg("Find the exit.") };
        });

        TapDoor(door);
        Assert.Equal("This is the way in.", subtitle.text);
        Engine.RunFor(1.1f);
        Assert.Equal("", subtitle.text);
        TapDoor(door);
        Assert.Equal("Find the exit.", subtitle.text);
        Engine.RunFor(1.1f);
        TapDoor(door);
        Assert.Equal("This is the way in.", subtitle.text);
    }

    [Fact]
    public void FireOnceFiresOnceAllAreWrittenInTurnAndSuccessEventsStayQuietOnFail()
    {
        // Three events on one door: one fires once, one writes all its messages in turn, and the
        // third lacks playOnFail, so it should stay silent because tapping an entry door fails.
        GameObject door = LevelWithEntryDoor(d =>
        {
            var once = d.AddComponent<ClickEvent>();
            once.playOnFail = once.fireOnce = true;
            once.tutorialMessages = new[] { Msg("Once") };
            var all = d.AddComponent<ClickEvent>();
            all.playOnFail = all.playAllConcurently = true;
            all.tutorialMessages = new[] { Msg("One"), Msg("Two") };
            d.AddComponent<ClickEvent>().tutorialMessages = new[] { Msg("Success only") };
        });

        var seen = new System.Collections.Generic.List<string>();
        TapDoor(door);
        // 240 steps is enough for all three one-second messages to run out, which is why the list
        // ends with the empty text.
        for (int i = 0; i < 240; i++)
        {
            // Only changes are recorded, so each text appears once however many steps it stays on
            // screen.
            if (seen.LastOrDefault() != subtitle.text) seen.Add(subtitle.text);
            Engine.Step();
        }
        Assert.Equal(new[] { "Once", "One", "Two", "" }, seen);

        // The fireOnce event is spent, so the second tap starts directly with "One".
        TapDoor(door);
        Assert.Equal("One", subtitle.text);
    }

    /// <summary>A level picker with a settings menu (title, a missing key, a localised button) and credits.</summary>
    static void Picker()
    {
        Make("AudioManager", "AudioController").AddComponent<AudioManager>();
        var ui = Make("UI");
        Make("SettingsManager", null, ui).AddComponent<SettingsManager>();
        Make("OpenSettings", "openSettingsInLevelPicker", ui);
        var settings = Make("Settings", "SettingsMenu", ui);
        // Substring(9) strips the 9-character "Settings/" prefix, so the objects are named "Title"
        // and "Nothing" while their LocalizedText paths keep the full key.
        foreach (string path in new[] { "Settings/Title", "Settings/Nothing" })
            Make(path.Substring(9), null, settings).AddComponent<Text>().gameObject.AddComponent<LocalizedText>().path = path;
        // The back button carries English and Danish sprites for its normal and pressed states, so
        // the test can read which language was applied.
        var back = Make("Back", null, settings);
        back.AddComponent<Image>();
        back.AddComponent<Button>();
        var lb = back.AddComponent<LocalizeButtons>();
        lb.imgActiveEng = new Sprite("back_eng");
        lb.imgPressedEng = new Sprite("back_click_eng");
        lb.imgActiveDan = new Sprite("back_da");
        lb.imgPressedDan = new Sprite("back_click_da");
        var credits = Make("Credits", "Credits", ui);
        Make("Text", null, credits).AddComponent<Text>().gameObject.AddComponent<LocalizedText>().path = "Credits/Text";
        // These objects exist only so that lookups by these tags find something in the picker
        // scene.
        foreach (string tag in new[] { "LevelFinished", "FacebookMenu", "TwitterMenu", "YoutubeMenu" })
            Make(tag, tag, ui);
    }

    /// <summary>
    /// Finds by object name, so it throws if no object of that name exists.
    /// </summary>
    static string Label(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void SettingsShowTheSavedLanguagesTextsAndButtonSprites()
    {
        PlayerPrefs.SetString("Language", "English");
        Engine.AddScene("LevelPicker", Picker);
        Engine.LoadScene("LevelPicker");
        Engine.Step();
        var menu = Object.FindObjectOfType<SettingsManager>();

        menu.enableOptions();
        Engine.Step();
        Assert.Equal("Settings", Label("Title"));
        // A key with no translation shows its own path instead of text.
        Assert.Equal("Settings/Nothing", Label("Nothing"));
        var back = GameObject.Find("Back").GetComponent<Button>();
        Assert.Equal("back_eng", back.GetComponent<Image>().sprite.name);
        Assert.Equal("back_click_eng", back.spriteState.pressedSprite.name);
        menu.enableCredits();
        Assert.Equal("Made by the team.\nThank you to everyone who tested the game.", Label("Text"));

        menu.disableCredits();
        menu.disableOptions();
        // Only the stored preference changes here. Reopening the options must then pick up Danish,
        // which shows the texts and sprites are applied when the menu opens.
        PlayerPrefs.SetString("Language", "Danish");
        menu.enableOptions();
        Assert.Equal("Indstillinger", Label("Title"));
        Assert.Equal("Settings/Nothing", Label("Nothing"));
        Assert.Equal("back_da", back.GetComponent<Image>().sprite.name);
        Assert.Equal("back_click_da", back.spriteState.pressedSprite.name);
    }

    [Fact]
    public void ChoosingDanishPlaysTheDanishComicAndSkipLoadsLevelPicker()
    {
        Engine.AddScene("Story", () =>
        {
            Make("AudioManager", "AudioController").AddComponent<AudioManager>();
            Make("LanguageCanvas");
            var skip = Make("SkipButton", "SkipButton");
            skip.AddComponent<Image>();
            skip.AddComponent<Button>();
            // Panels 1 and 2 get fadeSpeed 1 and panel 3 gets fadeSpeed 0.
            Make("Comic").AddComponent<StoryComicController>().storyList = Enumerable.Range(1, 3)
                .Select(i => new StoryElement { storyImage = Make("Panel" + i).AddComponent<Image>(), fadeSpeed = i < 3 ? 1 : 0 }).ToList();
        });
        Engine.AddScene("LevelPicker", () => { });
        Engine.LoadScene("Story");
        Engine.Step();
        GameObject languages = GameObject.Find("LanguageCanvas");
        Assert.True(languages.activeSelf);
        var comic = Object.FindObjectOfType<StoryComicController>();
        var panels = comic.storyList.Select(e => e.storyImage).ToArray();

        comic.DanishLanguageClicked();
        Assert.False(languages.activeSelf);
        Assert.Equal("Danish", PlayerPrefs.GetString("Language"));
        // The default of 1 means a 0 here proves the story flag was actually written.
        Assert.Equal(0, PlayerPrefs.GetInt("PlayStory", 1));
        Assert.Equal(new[] { "story_1_da", "story_2_da", "story_3_da" }, panels.Select(p => p.sprite.name));
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.name == "Play_Music_1_DA");

        // At fade speed 1 the first panel is about half visible after 0.5 s. The second has not
        // started yet, because panels fade in one after another.
        Engine.RunFor(0.5f);
        Assert.InRange(panels[0].color.a, 0.4f, 0.6f);
        Assert.Equal(0f, panels[1].color.a);
        // At 4.5 s the first panel is fully shown and the second is about half in. The third is
        // still hidden.
        Engine.RunFor(4f);
        Assert.Equal(1f, panels[0].color.a);
        Assert.InRange(panels[1].color.a, 0.4f, 0.6f);
        Assert.Equal(0f, panels[2].color.a);
        var skip = GameObject.FindGameObjectWithTag("SkipButton");
        Assert.Equal("skip_v1_da", skip.GetComponent<Image>().sprite.name);
        // By 12.5 s the last panel is shown, and the skip button has switched to its Danish
        // continue sprites.
        Engine.RunFor(8f);
        Assert.Equal(1f, panels[2].color.a);
        Assert.Equal("continue_v1_da", skip.GetComponent<Image>().sprite.name);
        Assert.Equal("continue_click_v1_da", skip.GetComponent<Button>().spriteState.pressedSprite.name);

        // Skipping stops both the Danish and the plain music events. One step later the level
        // picker is loaded.
        comic.SkipStory();
        Engine.Step();
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.name == "Stop_Music_1_DA");
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.name == "Stop_Music_1");
        Assert.Equal("LevelPicker", Application.loadedLevelName);
    }

    [Fact]
    public void TypewritterTypesEachTextThenLoadsLevelPicker()
    {
        Engine.AddScene("Intro", () => Make("Typewritter").AddComponent<Typewritter>().textBox = Make("Box").AddComponent<Text>());
        Engine.AddScene("LevelPicker", () => { });
        Engine.LoadScene("Intro");
        Text box = GameObject.Find("Box").GetComponent<Text>();

        var shown = new System.Collections.Generic.List<string> { box.text };
        var at = new System.Collections.Generic.List<float> { Time.time };
        // The loop ends when the scene changes, with 30 s as a cap so a stuck typewriter cannot
        // hang the test. Every text change is logged with its time.
        while (Application.loadedLevelName == "Intro" && Time.time < 30)
        {
            Engine.Step();
            if (box.text != shown.Last()) { shown.Add(box.text); at.Add(Time.time); }
        }
        // Each text one character at a time from empty: 214 + 46 steps, about 0.05 s each.
        Assert.Equal(260, shown.Count);
        // Consecutive entries either grow by exactly one character or reset to empty for the next
        // text.
        Assert.All(shown.Zip(shown.Skip(1)), p => Assert.True(p.Second == "" || p.Second.Length == p.First.Length + 1));
        // Index 213 is the first text complete. Index 259 is the second, the last entry.
        Assert.EndsWith("on your own!\"", shown[213]);
        Assert.Equal("\"You can’t tell me what to do anymore, dad..\"", shown[259]);
        // The mean time per character over the first 213 changes falls between 0.05 and 0.06 s.
        // After the final character, the level picker loads 1.5 to 1.6 s later.
        Assert.InRange((at[213] - at[0]) / 213, 0.05f, 0.06f);
        Assert.InRange(Time.time - at[259], 1.5f, 1.6f);
        Assert.Equal("LevelPicker", Application.loadedLevelName);
    }
}
