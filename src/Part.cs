/*
 * Links a named scene object to its renderers so it can be tinted red and then restored.
 * Initialize must run before Highlight or Unhighlight: it finds the object by name and stores a
 * copy of each child renderer's material, which Unhighlight puts back by child index.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Part
{
    public GameObject model;
    public Material[] defaultMaterials;
    public string name;
    public string info;

    public Part()
    {
    }

    public void Initialize()
    {

        model = GameObject.Find(name);
        GetDefaultMaterials();
        

    }

    private void GetDefaultMaterials()
    {
        var renderers = model.GetComponentsInChildren<Renderer>();
        
        defaultMaterials = new Material[renderers.Length];
        for(int i = 0; i < renderers.Length; i++)
        {
            // Instantiate copies the material, so the later red tint on the renderer's material
            // leaves the stored default unchanged.
            defaultMaterials[i] = MonoBehaviour.Instantiate(renderers[i].material);
        }
    }

    public void Highlight()
    {
        foreach (var renderer in model.GetComponentsInChildren<Renderer>())
        {
            Material material = renderer.material;
            material.color = Color.red;
            renderer.material = material;
        }
    }

    public void Unhighlight()
    {
       
        for(int i = 0; i < defaultMaterials.Length; i++)
        {
            // Relies on the child renderers keeping the same count and order as when the defaults
            // were recorded.
            model.GetComponentsInChildren<Renderer>()[i].material = defaultMaterials[i];
        }
    }

   
}
