/*
 * Holds one practice session's analytics record as a serializable object; PlayerPreferencesManager
 * stores lists of these as JSON. ResetCounters zeroes the per-session counters and flags but keeps
 * the user, song, lesson and date. It also re-reads usedMetronome from the "metronome" PlayerPrefs
 * key, which counts as true only when that value is above 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayAnalytics
{
    public string userEmail = "";
    public string songID = "";
    public int lessonID;
    public string formatedDateOfPratice;
    public int totalPracticeTime;
    public int playAlongTime;
    public float speed;
    public float tempo;
    public bool loopedSection;
    public List<Section> sectionLoops;
    public bool recordingCreated;
    public int numberOfShares;
    public bool playedFullSong;
    public bool usedMetronome = PlayerPrefs.HasKey("metronome") && PlayerPrefs.GetInt("metronome") > 0;

    public void ResetCounters()
    {
        totalPracticeTime = 0;
        playAlongTime = 0;
        speed = 0f;
        tempo = 0f;
        loopedSection = false;
        // sectionLoops must already be set here, because it is cleared in place rather than
        // replaced.
        sectionLoops.Clear();
        recordingCreated = false;
        numberOfShares = 0;
        playedFullSong = false;
        usedMetronome = PlayerPrefs.HasKey("metronome") && PlayerPrefs.GetInt("metronome") > 0;
    }
}
