/*
 * Serializable description of one model to load: resource name, uniform scale, its parts, rotation
 * and position triples, and an animator controller name where "none" means no controller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Model
{
    public string name = "";
    public double scale = 1;
    public List<Part> parts = new List<Part>();
    public int[] rotation = new int[3];
    public int[] position = new int[3];
    public string animator = "none";
}
