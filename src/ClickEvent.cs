using UnityEngine;
using System.Linq;

/// <summary>
/// Sends tutorial subtitles to tm when the player acts. tm and tutorialMessages come from
/// SubtitleMessage.
/// </summary>
public class ClickEvent : SubtitleMessage {
    int cur = 0;
    public bool playAllConcurently = false;
    public bool playOnFail = false;
    public bool playRandom = false;
    public bool fireOnce = false;
    private bool hasFired = false;

    public void WriteMessage() {
        // hasFired is set even when tm is null, so a fireOnce event never retries.
        hasFired = true;
        if (tm != null)
        {
            // playAllConcurently takes priority over playRandom. Random.Range with int bounds
            // excludes the top, so a random index stays inside the array.
            if (playAllConcurently)
            {
                //go trough the tutorialmasage struct in reverse order. and convert it to an array.
                //playing a message like this will cause the messages being written as many times as there is possiblities for messages to occur
                //ie a message with only one possibility to be played will only be played once.
                tm.UserPressedSomthing(tutorialMessages.Reverse().ToArray());
            }
            else if (!playRandom)
            {
                //plays messages from the message array in order.
                //continues counting up untill it reaches the last message in the array, it then restarts
                tm.UserPressedSomthing(tutorialMessages[cur]);
                // Ordered mode cycles through the messages, so with three messages the order is 0,
                // 1, 2, 0.
                cur++;
                if (cur >= tutorialMessages.Length)
                {
                    cur = 0;
                }
            }
            else
            {
                //Plays a message from the message array based on a random index within the bounds of the array
                tm.UserPressedSomthing(tutorialMessages[Random.Range(0, tutorialMessages.Length)]);
            }
        }
        else {
            Debug.LogError("Tutorial canvas is brokken :( check metafiles");
        }
    }

    /// <summary>
    /// Success plays only events without playOnFail, and failure plays only events with it.
    /// fireOnce blocks every call after the first.
    /// </summary>
    public void SubtitlesOnSucces()
    {
        if (!playOnFail)
        {
            if (!fireOnce || !hasFired)
            {
                WriteMessage();
            }
        }
    }

    public void SubtitlesOnFail()
    {
        if (playOnFail)
        {
            if (!fireOnce || !hasFired)
            {
                WriteMessage();
            }
        }
        
    }


}
