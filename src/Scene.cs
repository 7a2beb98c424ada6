/*
 * Serializable state of one scene: its models, buttons, info text and three task flags.
 * SceneCompleteCheck only ever sets sceneComplete to true, when all three flags are true, and
 * never clears it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Scene
{
    public string information;
    public string name = "";
    public string[] modelsNames = new string[] {""};
    public List<Model> models = new List<Model>();
    public List<MyButton> sceneButtons = new List<MyButton>();
    public bool sceneComplete = false;
    public bool animationBool = true;
    public bool searchBool = true;
    public bool infoBool = true;

    public void SceneCompleteCheck()
    {
        if (animationBool && searchBool && infoBool)
            sceneComplete = true;
    }
}
