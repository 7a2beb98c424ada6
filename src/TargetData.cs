/*
 * Serializable data for one tracked target: resource paths for models and button prefabs, its
 * scenes, and buttons for all scenes. ScenarioCompleteCheck recomputes scenarioComplete as true
 * only when every scene is complete, so an empty scene list counts as complete.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TargetData
{
    public string targetName = "";
    public string modelPath = "";
    public List<Scene> scenes = new List<Scene>();
    public string buttonPrefPath = "";
    public List<MyButton> allScenesButtons = new List<MyButton>();
    public bool scenarioComplete = false;

    public void ScenarioCompleteCheck()
    {
        scenarioComplete = check();
    }

    private bool check()
    {
        foreach(Scene s in scenes)
        {
            if (!s.sceneComplete)
                return false;
        }
        
        return true;
    }


}
