/*
 * Serializable user settings whose initializers give the first-run values: both volumes 0.5,
 * language RU, all four flags false, and empty, not null, strings.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

//*** Класс для хранения настроек системы ***

[Serializable]
public class SettingParameters
{
    public bool isMuted;
    public bool isRateModalShown;
    public float musicVolume = 0.5f;
    public float soundVolume = 0.5f;
    public Language language = Language.RU;
    public string lastSeenPatchNote = string.Empty;
    public string lastPlayedLevelName = string.Empty;
    public bool zoomIsLooking;
    public bool hasFirstPlayAfterTutor;
}
