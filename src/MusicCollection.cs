/*
 * An asset that holds one music clip for each scene, and looks up the clip by scene name. Names
 * are compared in lower case, so "Stage_1_1" and "STAGE_1_1" give the same clip. An unknown name
 * returns null, and a field left empty in the asset also yields null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicCollection : ScriptableObject
{

    public string label = "Music Set";

    public AudioClip Menu3D;
    public AudioClip Stage_1_intro;
    public AudioClip Bonus_1_1;
    public AudioClip Bonus_1_2;
    public AudioClip Bonus_1_3;
    public AudioClip Stage_1_1;
    public AudioClip Stage_1_2;
    public AudioClip Stage_1_3;
    public AudioClip Stage_1_4;
    public AudioClip Stage_1_5;
    public AudioClip Stage_1_6;
    public AudioClip Stage_1_7;
    public AudioClip Stage_1_8;
    public AudioClip Stage_1_9;
    public AudioClip Stage_1_10;
    public AudioClip Stage_1_11;
    public AudioClip Stage_1_12;
    public AudioClip Stage_1_13;
    public AudioClip Stage_1_14;
    public AudioClip Stage_1_15;
    public AudioClip Stage_1_16;
    public AudioClip Stage_1_17;
    public AudioClip Stage_1_18;


    private static Dictionary<string, int> dw;

    public AudioClip GetClipByName(string sceneName)
    {
        // Lowercasing means every case label must be written in lower case. A null name throws
        // here before any match.
        switch (sceneName.ToLower())
        {
            case "stage_1_1":
                return Stage_1_1;
            case "stage_1_2":
                return Stage_1_2;
            case "stage_1_3":
                return Stage_1_3;
            case "stage_1_4":
                return Stage_1_4;
            case "stage_1_5":
                return Stage_1_5;
            case "stage_1_6":
                return Stage_1_6;
            case "stage_1_7":
                return Stage_1_7;
            case "stage_1_8":
                return Stage_1_8;
            case "stage_1_9":
                return Stage_1_9;
            case "stage_1_10":
                return Stage_1_10;
            case "stage_1_11":
                return Stage_1_11;
            case "stage_1_12":
                return Stage_1_12;
            case "stage_1_13":
                return Stage_1_13;
            case "stage_1_14":
                return Stage_1_14;
            case "stage_1_15":
                return Stage_1_15;
            case "stage_1_16":
                return Stage_1_16;
            case "stage_1_17":
                return Stage_1_17;
            case "stage_1_18":
                return Stage_1_18;
            case "bonus_1_1":
                return Bonus_1_1;
            case "bonus_1_2":
                return Bonus_1_2;
            case "bonus_1_3":
                return Bonus_1_3;
            case "menu3d":
                return Menu3D;
            case "stage_1_intro":
                return Stage_1_intro;
        }
        // Names not listed above, such as an unlisted stage, end here.
        return null;
    }

}
