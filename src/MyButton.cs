/*
 * Serializable description of a UI button: label, action code, position, prefab name and animation
 * names for the play action.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MyButton
{
    public string name = "";
    public int functionID = 999;
    public int[] position = new int[3];
    public string buttonPref = "";
    public string[] animation = new string[] { "animation"};
}
