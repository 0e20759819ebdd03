/*
 * Runs the settings, credits, social and thank-you panels of the menus and levels. Start caches UI
 * objects by tag, hides every panel, and chooses which settings buttons to show depending on
 * whether the current scene is the level picker. whereToGo records the panel that is open, and
 * Update maps the escape key to the matching close method, to opening settings, or to quitting
 * from the level picker. Opening settings disables every TouchScript gesture, every
 * GraphicRaycaster outside this object's parent and the InputController, and disableOptions
 * restores them. Each panel change reapplies the localized text.
 */
using UnityEngine;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    GameObject[] levelOutButtons;
    GameObject[] levelPickerOutButtons;
    /// <summary>
    /// Takes one of "toOption", "toGame", "toCredits", "toFace", "toTwitter", "toYou" and
    /// "toThank". Every panel method sets it, and Update reads it when escape is pressed.
    /// </summary>
    string whereToGo = "toOption";
    GameObject settings;
    GameObject credits;
    GameObject facebook;
    GameObject twitter;
    GameObject youtube;
    GameObject storyButton;
    GameObject thankYou;
    GameObject openSettingsInLevelPicker;
    GameObject levelFinished;
    GameObject EnableSettingsInLevelPicker;
    GameObject[] EnableSettingsInLevel;
    GameObject inputManager;
    protected AudioManager am;
    Gesture[] allGestures;
    GraphicRaycaster[] allGraphicRaycasters;
    GraphicRaycaster[] graphicRaycastersInParent;
    /// <summary>
    /// Every raycaster in the scene except those under this object's parent, so the settings UI
    /// stays clickable while everything else is blocked.
    /// </summary>
    GraphicRaycaster[] graphicRaycastersToDisable;
    void Start()
    {
        openSettingsInLevelPicker = GameObject.FindGameObjectWithTag("openSettingsInLevelPicker");
        PlayerPrefs.SetInt("localPrisoners", 0);
        inputManager = GameObject.FindGameObjectWithTag("InputController");
        // Written before any of the checks below, so in Start a comparison of LastScene with
        // "LevelPicker" amounts to asking whether the current scene is the level picker.
        PlayerPrefs.SetString("LastScene", Application.loadedLevelName); //save current level name in last scene
        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();

        EnableSettingsInLevelPicker = GameObject.FindGameObjectWithTag("openSettingsInLevelPicker");
        EnableSettingsInLevel = GameObject.FindGameObjectsWithTag("openSettingsInLevel");
        settings = GameObject.FindGameObjectWithTag("SettingsMenu");
        credits = GameObject.FindGameObjectWithTag("Credits");
        levelFinished = GameObject.FindGameObjectWithTag("LevelFinished");
        

        levelOutButtons = GameObject.FindGameObjectsWithTag("LevelOut");
        levelPickerOutButtons = GameObject.FindGameObjectsWithTag("LevelPickerOut");

        facebook = GameObject.FindGameObjectWithTag("FacebookMenu");
        twitter = GameObject.FindGameObjectWithTag("TwitterMenu");
        youtube = GameObject.FindGameObjectWithTag("YoutubeMenu");
        storyButton = GameObject.Find("Story");

        //Telling that all your options and buttons are on your child
        allGestures = FindObjectsOfType<Gesture>();
        allGraphicRaycasters = FindObjectsOfType<GraphicRaycaster>();
        // Requires a parent; GetComponentsInChildren also includes raycasters on the parent
        // itself.
        graphicRaycastersInParent = transform.parent.GetComponentsInChildren<GraphicRaycaster>();
        graphicRaycastersToDisable = allGraphicRaycasters.Except(graphicRaycastersInParent).ToArray();
        //End all your options and buttons are on your child

        //Set everything false
        facebook.SetActive(false);
        twitter.SetActive(false);
        settings.SetActive(false);
        youtube.SetActive(false);
        credits.SetActive(false);
        levelFinished.SetActive(false);

        if (PlayerPrefs.GetString("LastScene", "LevelPicker") == "LevelPicker")
        {
            foreach (var go in EnableSettingsInLevel)
            {
                go.SetActive(false);
            }
            EnableSettingsInLevelPicker.SetActive(true);
            localizeTextAndButtons();
        }
        else
        {
            // The localization and the hiding of the picker button run once per in-level button.
            // With no such buttons nothing happens here, but the last block of Start hides the
            // picker button anyway.
            foreach (var go in EnableSettingsInLevel)
            {
                go.SetActive(true);
                localizeTextAndButtons();
                EnableSettingsInLevelPicker.SetActive(false);
            }
        }
        // Looked up after the panels are toggled. An inactive thank-you screen is not found, which
        // is why the else branch checks for null.
        thankYou = GameObject.FindGameObjectWithTag("ThankYouScreen");

        // A nonzero "gameFinished" pref makes every FakeLevel button interactable.
        if (System.Convert.ToBoolean(PlayerPrefs.GetInt("gameFinished")))
        {
            GameObject[] fakeLevels = GameObject.FindGameObjectsWithTag("FakeLevel");
            foreach (var level in fakeLevels)
            {
                level.GetComponent<Button>().interactable = true;
            }
        }

        // One-shot flag: the screen is shown once, and the pref is reset to 0 immediately.
        if (System.Convert.ToBoolean(PlayerPrefs.GetInt("ThankYouScreen")))
        {
            EnableSettingsInLevelPicker.SetActive(false);
            thankYou.SetActive(true);
            PlayerPrefs.SetInt("ThankYouScreen", 0);
            localizeTextAndButtons(); //warning, make sure everything is translated!

            whereToGo = "toThank";
        }
        else if (thankYou != null)
        {
            thankYou.SetActive(false);

        }
        // Hides LevelOut buttons in the picker and LevelPickerOut buttons inside a level.
        if (PlayerPrefs.GetString("LastScene", "LevelPicker") == "LevelPicker")
        {
            foreach (var go in levelOutButtons)
            {
                go.SetActive(false);
            }

            foreach (var go in EnableSettingsInLevel)
            {
                go.SetActive(false);
            }
        }
        else
        {
            foreach (var go in levelPickerOutButtons)
            {
                go.SetActive(false);
            }
            EnableSettingsInLevelPicker.SetActive(false);
        }  
    }

    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            switch (whereToGo)
            {
                case "toOption":
                    // In the level picker, escape quits the application instead of opening
                    // settings.
                    if (Application.loadedLevelName == "LevelPicker")
                    {
                        Application.Quit();
                    }
                    else
                    {
                        enableOptions();
                    }
                    break;
                case "toGame":
                    disableOptions();
                    break;
                case "toCredits":
                    disableCredits();
                    break;
                case "toFace":
                    disableFacebook();
                    break;
                case "toTwitter":
                    disableTwitter();
                    break;
                case "toYou":
                    disableYoutube();
                    break;
                case "toThank":
                    DisableThankYouScreen();
                    break;


                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Blocks all other input before showing settings; disableOptions undoes each step.
    /// </summary>
    public void enableOptions()
    {
        //disable all buttons and gestures on our first child
        foreach (var a in allGestures)
        {
            a.enabled = false;
        }
        foreach (var b in graphicRaycastersToDisable)
        {
            b.enabled = false;
        }

        if (storyButton != null)
        {
            storyButton.SetActive(false);
        }
        settings.SetActive(true);
        localizeTextAndButtons();
        if (inputManager != null)
        {
            inputManager.GetComponent<InputController>().enabled = false;
        }
        // LastScene is refreshed with the current scene, so the check below again asks whether
        // this is the level picker.
        PlayerPrefs.SetString("LastScene", Application.loadedLevelName);

        if (PlayerPrefs.GetString("LastScene", "LevelPicker") == "LevelPicker")
        {
            EnableSettingsInLevelPicker.SetActive(false);
        }
        else
        {
            foreach (var go in EnableSettingsInLevel)
            {
                go.SetActive(false);
            }
        }
        whereToGo = "toGame";
    }

    public void disableOptions()
    {
        foreach (var a in allGestures)
        {
            a.enabled = true;
        }

        foreach (var b in graphicRaycastersToDisable)
        {
            b.enabled = true;
        }

        if (storyButton != null)
        {
            storyButton.SetActive(true);
            localizeTextAndButtons();
        }
        settings.SetActive(false);
        if (inputManager != null)
        {
            inputManager.GetComponent<InputController>().enabled = true;
        }

        if (PlayerPrefs.GetString("LastScene", "LevelPicker") == "LevelPicker")
        {
            EnableSettingsInLevelPicker.SetActive(true);
        }
        else
        {
            foreach (var go in EnableSettingsInLevel)
            {
                go.SetActive(true);
            }
            localizeTextAndButtons();

        }
        whereToGo = "toOption";
    }

    /// <summary>
    /// The credits, Facebook, Twitter and YouTube methods swap the settings panel for a subpanel
    /// and back. Closing a subpanel returns whereToGo to "toGame", so the next escape closes
    /// settings.
    /// </summary>
    public void enableCredits()
    {
        settings.SetActive(false);
        credits.SetActive(true);
        localizeTextAndButtons();
        whereToGo = "toCredits";
    }

    public void disableCredits()
    {
        settings.SetActive(true);
        credits.SetActive(false);
        whereToGo = "toGame";

    }

    public void enableFacebook()
    {
        settings.SetActive(false);
        facebook.SetActive(true);
        localizeTextAndButtons();
        whereToGo = "toFace";

    }

    public void disableFacebook()
    {
        settings.SetActive(true);
        facebook.SetActive(false);
        whereToGo = "toGame";

    }

    public void enableTwitter()
    {
        settings.SetActive(false);
        twitter.SetActive(true);
        localizeTextAndButtons();
        whereToGo = "toTwitter";

    }

    public void disableTwitter()
    {
        settings.SetActive(true);
        twitter.SetActive(false);
        whereToGo = "toGame";

    }

    public void enableYoutube()
    {
        settings.SetActive(false);
        youtube.SetActive(true);
        localizeTextAndButtons();
        whereToGo = "toYou";

    }
    public void disableYoutube()
    {
        settings.SetActive(true);
        youtube.SetActive(false);
        whereToGo = "toGame";

    }


    public void EnableThankYouScreen()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "EnabledConfirmationScreen"); //post a notification which checks if a button ha been pressed
        am.TriggerEvent("Play_MenuClickSounds");
        thankYou.SetActive(true);
        // Uses the object found by the same tag as EnableSettingsInLevelPicker.
        openSettingsInLevelPicker.SetActive(false);
        whereToGo = "toThank";
    }

    public void DisableThankYouScreen()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "DisabledConfirmationScreen"); //post a notification which checks if a button ha been pressed
        am.TriggerEvent("Play_MenuClickSounds");
        thankYou.SetActive(false);
        openSettingsInLevelPicker.SetActive(true);
        whereToGo = "toOption";

    }

    /// <summary>
    /// Reloads the language named by the "Language" pref on every call, then relocalizes the active
    /// LocalizedText and LocalizeButtons components. FindObjectsOfType skips inactive objects, so
    /// this runs after a panel has been activated.
    /// </summary>
    void localizeTextAndButtons()
    {
        LanguageManager.Instance.LoadLanguage(PlayerPrefs.GetString("Language"));
        LocalizedText[] texts = FindObjectsOfType<LocalizedText>();
        LocalizeButtons[] buttons = FindObjectsOfType<LocalizeButtons>();
        foreach (var text in texts)
        {
            text.LocalizeText();
        }

        foreach (var button in buttons)
        {
            button.LocalizeButton();
        }
    }

}
