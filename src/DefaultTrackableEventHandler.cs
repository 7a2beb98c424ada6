/*
 * Each frame, polls the Vuforia trackables and VuMarks that are currently active. When the image
 * target "vuforiaStones" or a VuMark whose instance id reads "tower" appears, it makes sure the
 * "druzice" scene is loaded, reads that target's TargetData JSON from Resources, resets the
 * interface and builds the target's buttons on the canvas. currentTrackable records the last
 * target whose data was applied, so later frames don't rebuild the same interface. Start must run
 * first, since it sets the VuMark manager and canvas that Update and createButtons use.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class DefaultTrackableEventHandler : MonoBehaviour
{
    protected TrackableBehaviour mTrackableBehaviour;
    public VuMarkTarget vumark;
    public Scene emptyScene;
    private VuMarkManager mVuMarkManager;
    public bool loading;
    private Canvas myCanvas;
    public UserInterfaceButtons interfaceClass;
    /// <summary>
    /// Name of the target whose interface was last built, empty until the first success; it is set
    /// only after a successful load, so a failing JSON load is retried on every frame the target
    /// stays visible.
    /// </summary>
    private string currentTrackable;
    public bool add = true;
    
    void Start()
    {
        mVuMarkManager = TrackerManager.Instance.GetStateManager().GetVuMarkManager(); // returns the manager for the vumarks that get implemented
        currentTrackable = "";
        loading = true;

        // This canvas becomes the parent of every button created later.
        GameObject canvasObject = GameObject.Find("Canvas");
        myCanvas = canvasObject.GetComponent<Canvas>();
    }
    
    // creates the buttons from the Json file
    void createButtons(List<MyButton> buttons, string buttonPrefsPath) 
    {
        foreach (var button in buttons)
        {
            // load the prefs
            var prefs = Resources.Load<GameObject>(buttonPrefsPath + button.buttonPref);
            // A missing prefab or canvas skips that button silently.
            if (prefs != null && myCanvas != null) 
            {
                // set the parent of the button to the canvas
                RectTransform canvasTransform = myCanvas.GetComponent<RectTransform>();
                GameObject newButton = Instantiate(prefs);
                newButton.transform.SetParent(canvasTransform);
                newButton.transform.eulerAngles = new Vector3(90, 0, 0);
                // The position array needs at least three entries.
                newButton.transform.position = new Vector3(button.position[0], button.position[1], button.position[2]);
                newButton.GetComponentInChildren<Text>().text = button.name;

                // connect the button to its function and put it in the global buttons list
                if (button.functionID == 1)
                    newButton.GetComponent<Button>().onClick.AddListener(() => interfaceClass.nextSceneButton());
                else if (button.functionID == 2)
                    newButton.GetComponent<Button>().onClick.AddListener(() => interfaceClass.playAnimation(button.animation));
                else if (button.functionID == 3)
                    newButton.GetComponent<Button>().onClick.AddListener(() => interfaceClass.LetsSearch());
                else if (button.functionID == 4)
                    newButton.GetComponent<Button>().onClick.AddListener(() => interfaceClass.showInfoWindow());

                // Each lambda captures its own loop variable, so playAnimation gets that button's
                // animation; a functionID outside 1 to 4 leaves the button without a listener, but
                // it is still added.
                interfaceClass.globalButtons.Add(newButton);
            }
        }
    }

    // Loads the target data from the json file and returns the object TargetData
    public TargetData LoadJson(string path)
    {
        // Resources.Load takes a path relative to a Resources folder without extension; a missing
        // asset, a non-text asset or a parse exception all return null, which callers check.
        try
        {
            TextAsset text = Resources.Load(path) as TextAsset;
            if (text != null)
            {
                return JsonUtility.FromJson<TargetData>(text.text);
            }
            else
            {
                Debug.Log("File does not exist");
                return null;
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }
    
    void Update() 
    {        
        // Creates the context for the stone tracking
        StateManager sM = TrackerManager.Instance.GetStateManager();
        // Every active trackable is checked each frame, so these checks repeat while a target
        // stays visible.
        IEnumerable<TrackableBehaviour> tBs = sM.GetActiveTrackableBehaviours();
        foreach (TrackableBehaviour trackableBehaviour in tBs)
        {
            if (trackableBehaviour.TrackableName == "vuforiaStones")
            {
                // The scene check runs before the currentTrackable test, so it happens on every
                // frame the stones are seen, even after the data is loaded.
                if (SceneManager.GetActiveScene()!=SceneManager.GetSceneByName("druzice"))
                {
                    SceneManager.LoadScene("druzice");
                }
                if (currentTrackable !="vuforiaStones")
                {
                    Debug.Log("Tracking Stones");
                    TargetData data = LoadJson("druzice/druziceJson");
                    if (data!=null)
                    {
                        Debug.Log(data.targetName);
                        interfaceClass.ResetInterface(data);
                        createButtons(data.allScenesButtons, data.buttonPrefPath);
                        currentTrackable = "vuforiaStones";
                    } else
                    {
                        Debug.Log("TargetData fail");
                    }
                }
            } 
        }
        // Cleared each frame so no VuMark is handled once none is active; with several active,
        // only the last one enumerated is kept.
        vumark = null;
        foreach (var vuMarkBehaviour in mVuMarkManager.GetActiveBehaviours())
        {
            vumark = vuMarkBehaviour.VuMarkTarget;
        }

        if (!(vumark == null)) // if we found a vumark
        {
            // get the instanceid (number) in the vumark
            string trackable_instance_id = vumark.InstanceId.StringValue.Replace("\0", string.Empty).Trim();
            if (trackable_instance_id.Equals("tower"))
            {
                // only reset this, when the current established vumark is not the last one
                if (currentTrackable != "tower")
                {
                    Debug.Log("Tracking Tower");
                    TargetData data = LoadJson("secondScene/secondSceneJson");
                    if (data != null)
                    {
                        interfaceClass.ResetInterface(data);
                        createButtons(data.allScenesButtons, data.buttonPrefPath);
                        currentTrackable = "tower";
                    }
                    else
                    {
                        Debug.Log("TargetData fail");
                    }
                }
                // Unlike the stones branch, the scene check here comes after the interface is
                // built.
                if (SceneManager.GetActiveScene() != SceneManager.GetSceneByName("druzice"))
                {
                    SceneManager.LoadScene("druzice");
                } 
            }                
        }        
    }
}
