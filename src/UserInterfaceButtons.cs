/*
 * MonoBehaviour that builds and drives the interface for one target's scenes. ResetInterface takes
 * a TargetData, destroys earlier objects and loads the first scene's models and prefab buttons,
 * whose function codes wire clicks to next scene, animation, search or info; nextSceneButton moves
 * to the following scene, wrapping to the first, and rebuilds the same way. Each frame Update runs
 * the search game, which highlights a random part and counts it found once the camera stays close
 * long enough, then rechecks scene and scenario completion. OnGUI draws IMGUI windows from the
 * flags these steps set, and coroutines clear those flags after fixed delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

using System;

public class UserInterfaceButtons : MonoBehaviour
{
    /// <summary>
    /// Static, so shared by every instance; picks the part to search and the animation to play.
    /// </summary>
    static System.Random rand = new System.Random();
    private GameObject currentModel;
    private Animator currentAnimator;
    private List<GameObject> models = new List<GameObject>();
    private List<GameObject> buttons = new List<GameObject>();
    public List<GameObject> globalButtons = new List<GameObject>();

    /// <summary>
    /// Index into targetData.scenes; ResetInterface sets it to 0 and nextSceneButton wraps it past
    /// the last scene.
    /// </summary>
    private int currentSceneInx;

    /// <summary>
    /// Sized once in Start; OnGUI stores the rect GUILayout.Window returns, so a dragged window
    /// keeps its new place.
    /// </summary>
    private Rect infoWindow;
    private bool showWindow = false;
    public List<Part> parts = new List<Part>();
    bool searching = false;

    bool pickedPartToSearch = false;
    bool partFound = false;
    Part partToSearch;
    Coroutine partFoundRoutine;
    /// <summary>
    /// Consecutive frames the camera has stayed within 50 units of the part being searched for.
    /// </summary>
    int distanceCount = 0;
    Rect partFoundRect;

    TargetData targetData;

    string infoField;
    string[] infoName;
    private Canvas myCanvas;
    private bool foundEnough = false;
    private bool animationPlaying = false;
    private bool scenarioComplete = false;
    private bool scenarioCompleteInfo = false;
    /// <summary>
    /// Parts found in the current search round; reaching 3 ends the round in PartSearching.
    /// </summary>
    private int foundObjects;


    void Start()
    {
        currentSceneInx = 0;

        // Needs a GameObject named Canvas; createButtons parents the new buttons under its
        // RectTransform.
        var canvasObject = GameObject.Find("Canvas");
        myCanvas = canvasObject.GetComponent<Canvas>();
        foundObjects = 0;
        float percent = 0.3f;
        float percentH = 0.18f;

        // Centres a box 30% wide and 18% tall; on 1920x1080 that is x = 1920*0.7/2 = 672, y =
        // 1080*0.82/2 = 442.8, size 576 by 194.4.
        partFoundRect.x = (Screen.width * (1 - percent)) / 2;
        partFoundRect.y = (Screen.height * (1 - percentH)) / 2;
        partFoundRect.width = Screen.width * percent;
        partFoundRect.height = Screen.height * percentH;

        percent = 0.4f;
        percentH = 0.3f;

        // Same centring for the info window at 40% by 30% of the screen.
        infoWindow.x = (Screen.width * (1 - percent)) / 2;
        infoWindow.y = (Screen.height * (1 - percentH)) / 2;
        infoWindow.width = Screen.width * percent;
        infoWindow.height = Screen.height * percentH;
 
    }


    /// <summary>
    /// Rebuilds the list from the given models' parts and runs Initialize on each, so the named
    /// scene objects must already exist; LoadModels calls it after instantiating and renaming the
    /// clones.
    /// </summary>
    public  void SetParts(List<Model> models)
    {
        parts = new List<Part>();
        foreach(Model model in models) 
        { 
            foreach(Part p in model.parts)
            {
                p.Initialize();
                parts.Add(p);
            }
        }

    }


    /// <summary>
    /// Straight-line distance in world units from the main camera to the part's object.
    /// </summary>
    public float CalcDistance(Part part)
    {
        return Vector3.Distance(Camera.main.transform.position, part.model.transform.position);
    }

    /// <summary>
    /// When this turns search off, the next PartSearching call unhighlights the current part.
    /// </summary>
    public void LetsSearch()
    {
        searching = !searching;   
    }


    /// <summary>
    /// Called every frame from Update. With search on it first picks and highlights a random part,
    /// then counts close frames; after more than 60 in a row it marks the part found and starts
    /// partWasFound, which counts it and clears the pick.
    /// </summary>
    void PartSearching()
    {
        // Checked before the search step, so the third find stops searching in the same frame; it
        // needs targetData to be set.
        if(foundObjects == 3)
        {
            foundEnough = true;
            targetData.scenes[currentSceneInx].searchBool = true;
            searching = false;
            StartCoroutine(FoundEnough());
            foundObjects = 0;
        }

        if (searching)
        {
            if (pickedPartToSearch)
            {
                if (!partFound)
                {
                    float distance = CalcDistance(partToSearch);

                    // Any frame outside 50 units resets the count, so the camera must stay close
                    // without a break.
                    if (distance < 50)
                    {
                        distanceCount++;

                        // At 60 frames per second, 61 close frames take about one second.
                        if (distanceCount > 60)
                        {
                            partFound = true;
                            partFoundRoutine = StartCoroutine(partWasFound());
                        }
                        Debug.Log(distanceCount);
                    }
                    else
                        distanceCount = 0;
                }
            }
            else
            {
                
                // Needs at least one part in the list, which SetParts fills when a scene's models
                // load.
                partToSearch = parts[rand.Next(parts.Count)];
                partToSearch.Highlight();
               
                pickedPartToSearch = true;
            }
        }
        else
        {
            // Search was switched off while a part was picked: restore its materials so a new pick
            // can be made later.
            if (pickedPartToSearch)
            {
                partToSearch.Unhighlight();
                pickedPartToSearch = false;
            }
        }
    }

    void Update()
    {
        PartSearching();

        if(targetData != null)
        {
            // Only the current scene is rechecked each frame; the scenario check reads the stored
            // flag of every scene.
            targetData.scenes[currentSceneInx].SceneCompleteCheck();
            targetData.ScenarioCompleteCheck();
           
            // The window shows until ScenarioComplete sets scenarioCompleteInfo, which nothing
            // here clears, so it appears once per component.
            if (targetData.scenarioComplete)
            {
                scenarioComplete = true;
                // Runs on every frame where targetData.scenarioComplete is true, starting a new
                // coroutine each such frame.
                StartCoroutine(ScenarioComplete());
            }
        }
    }


    /// <summary>
    /// Hides the enough-parts window after 3 seconds.
    /// </summary>
    IEnumerator FoundEnough()
    {
        yield return new WaitForSeconds(3f);
        this.foundEnough = false;
    }
    /// <summary>
    /// After 5 seconds, sets scenarioCompleteInfo so the completion window is not drawn again.
    /// </summary>
    IEnumerator ScenarioComplete()
    {
        yield return new WaitForSeconds(5f);
        scenarioComplete = false;
        scenarioCompleteInfo = true;
    }

    /// <summary>
    /// Keeps the found window up for 5 seconds, then counts the part and clears the pick so
    /// PartSearching chooses another; ResetInterface and nextSceneButton stop it when they run
    /// first.
    /// </summary>
    IEnumerator partWasFound()
    {
        yield return new WaitForSeconds(5f);
        foundObjects++;
        distanceCount = 0;
        partFound = false;
        partToSearch.Unhighlight(); 
        pickedPartToSearch = false;
    }

    /// <summary>
    /// Loads each prefab from Resources at path plus prefab name and skips entries whose prefab is
    /// missing, or all of them if the canvas is missing. Codes: 1 next scene, 2 play animation, 3
    /// toggle search, 4 toggle info; other codes, such as the default 999, get no listener.
    /// </summary>
    void createButtons(List<MyButton> buttons, String buttonPrefsPath)
    {
        foreach(MyButton button in buttons)
        {
            GameObject buttonPrefs = Resources.Load<GameObject>(buttonPrefsPath + button.buttonPref);
            if (buttonPrefs != null && myCanvas != null)
            {
                
                RectTransform rectTransform = myCanvas.GetComponent<RectTransform>();

               

                var newButton = Instantiate(buttonPrefs);
                newButton.transform.SetParent(rectTransform);
                // Rotated 90 degrees about X, then placed at the configured world position.
                newButton.transform.eulerAngles = new Vector3(90f, 0f, 0f);
                newButton.transform.position = new Vector3(button.position[0], button.position[1], button.position[2]);
                newButton.GetComponentInChildren<Text>().text = button.name;

               

                if (button.functionID == 1)
                {
                    newButton.GetComponent<Button>().onClick.AddListener(() => nextSceneButton());
                }
                else if (button.functionID == 2)
                {
                    // The lambda captures this button's own animation names, since each foreach
                    // iteration has a fresh variable.
                    newButton.GetComponent<Button>().onClick.AddListener(() => playAnimation(button.animation));

                }
                else if (button.functionID == 3)
                {
                    newButton.GetComponent<Button>().onClick.AddListener(() => LetsSearch());
                }
                else if (button.functionID == 4)
                {
                    newButton.GetComponent<Button>().onClick.AddListener(() => showInfoWindow());
                }

                // Tracked so the next scene change or reset destroys it.
                this.buttons.Add(newButton);
            }

        }
    }

    /// <summary>
    /// Instantiates each model prefab from Resources at modelPath plus name and applies scale,
    /// rotation, position and the Model tag; a missing prefab is logged and skipped.
    /// </summary>
    void LoadModels(List<Model> currentModels, String modelPath)
    {
        foreach (Model model in currentModels)
        {           
            var currModel = Resources.Load<GameObject>(modelPath + model.name);
            if(currModel != null)
            {
                Debug.Log("Loaded");
                var partModel = Instantiate(currModel);

                partModel.transform.localScale = new Vector3((float)model.scale, (float)model.scale, (float)model.scale);          
                partModel.transform.eulerAngles = new Vector3(model.rotation[0], model.rotation[1], model.rotation[2]);
                partModel.transform.position = new Vector3(model.position[0], model.position[1], model.position[2]);
                partModel.tag = "Model";
                // Any name other than none loads a controller from the same path, which needs an
                // Animator on the prefab root.
                if (!(model.animator == "none"))
                {
                    var animator = partModel.gameObject.GetComponent<Animator>();
                    animator.runtimeAnimatorController = Resources.Load(modelPath + model.animator) as RuntimeAnimatorController;
                }
                models.Add(partModel);
                partModel.SetActive(true);
                // Instantiate appends "(Clone)" to the name; removing it brings back the prefab
                // name before parts are looked up by name.
                partModel.name = partModel.name.Replace("(Clone)", "");
            }
            else
                Debug.Log("fail");



        }

        // The first loaded model supplies the Animator used by playAnimation; parts are set up
        // only if at least one model loaded.
        if (models != null && models.Count != 0)
        {
            currentModel = models[0];
            currentAnimator = currentModel.GetComponent<Animator>();
            SetParts(targetData.scenes[currentSceneInx].models);
        }
    }

    /// <summary>
    /// Switches to a new target: destroys models, scene buttons and globalButtons, clears search
    /// and animation state, then loads scene 0.
    /// </summary>
    public void ResetInterface(TargetData targetdata)
    {
        targetData = targetdata;
        if (models.Count != 0)
        {
            foreach (GameObject model in models)
            {
                Destroy(model);
            }
        }

        if (buttons.Count != 0)
        {
            foreach (GameObject b in buttons)
            {
                Destroy(b);
            }
        }

        if (globalButtons.Count != 0)
        {
            foreach (GameObject b in globalButtons)
            {
                Destroy(b);
            }
        }

        searching = false; pickedPartToSearch = false; partFound = false;
        // The part found before the change must not be counted or unhighlighted in the new scene.
        if (partFoundRoutine != null)
            StopCoroutine(partFoundRoutine);
        foundObjects = 0; animationPlaying = false;
        partToSearch = null;
        currentAnimator = null;
        models = new List<GameObject>();
        

        currentModel = null;
        // Always starts from the first scene of the new target.
        currentSceneInx = 0;
        LoadModels(targetData.scenes[currentSceneInx].models, targetData.modelPath);
        createButtons(targetData.scenes[currentSceneInx].sceneButtons, targetData.buttonPrefPath);
    }
    /// <summary>
    /// With 3 scenes, index 2 becomes 3 and then wraps to 0. Unlike ResetInterface, this leaves
    /// globalButtons in place.
    /// </summary>
    public void nextSceneButton()
    {
        currentSceneInx++;
        if (currentSceneInx >= targetData.scenes.Count)
        {
            currentSceneInx = 0;
        }


        if (models.Count != 0)
        {
            foreach (GameObject model in models)
            {
                Destroy(model);
            }
        }

        if (buttons.Count != 0)
        {
            foreach (GameObject b in buttons)
            {
                Destroy(b);
            }
        }

        searching = false; pickedPartToSearch = false; partFound = false;
        // The part found before the change must not be counted or unhighlighted in the new scene.
        if (partFoundRoutine != null)
            StopCoroutine(partFoundRoutine);
        foundObjects = 0; animationPlaying = false;
        partToSearch = null;
        currentAnimator = null;
        models = new List<GameObject>();
        currentModel = null;


        LoadModels(targetData.scenes[currentSceneInx].models, targetData.modelPath);
        createButtons(targetData.scenes[currentSceneInx].sceneButtons, targetData.buttonPrefPath);
    }

    /// <summary>
    /// Marks the info task done on every click, including the one that closes the window.
    /// </summary>
    public void showInfoWindow()
    {
        showWindow = !showWindow;
        targetData.scenes[currentSceneInx].infoBool = true;
    }


    /// <summary>
    /// Runs for each GUI event; every window uses id 0, and the three congratulation windows share
    /// partFoundRect.
    /// </summary>
    private void OnGUI()
    {
        // Sets font size 20 on the shared skin's label, button and box styles.
        GUIStyle style = GUI.skin.label;
        int fontSize = 20;
        GUI.skin.button.fontSize = fontSize;
        GUI.skin.box.fontSize = fontSize;
        style.fontSize = fontSize;
        if (showWindow)
        {
            infoWindow = GUILayout.Window(0, infoWindow, WindowProc, "Information about " + targetData.scenes[currentSceneInx].name);
        }

        if (partFound)
        {
            partFoundRect = GUILayout.Window(0, partFoundRect, PartFoundWindow, "Congratulation! " + partToSearch.name + " found");
        }

        if (foundEnough)
        {
            partFoundRect = GUILayout.Window(0, partFoundRect, EnoughPartFoundWindow, "Congratulation!");
        }

        // Update sets scenarioComplete; the ScenarioComplete coroutine clears it after 5 seconds.
        if (scenarioComplete && !scenarioCompleteInfo)
        {
            partFoundRect = GUILayout.Window(0, partFoundRect, ScenarioCompleteWindow, "Congratulation!");
        }
    }

    void EnoughPartFoundWindow(int windowID)
    {
        GUILayout.Label("You found enough parts. Lets do something else");
    }

    void ScenarioCompleteWindow(int windowID)
    {
        GUILayout.Label("You completed scenario! Go find another Marker!");
    }

    void PartFoundWindow(int windowID)
    {
        GUILayout.Label(partToSearch.info);
    }

    void WindowProc(int windowID)
    {

        GUILayout.Label(targetData.scenes[currentSceneInx].information);
    }

  /// <summary>
  /// Marks the animation task done, then toggles: it plays a random name from the list or returns
  /// to default_state. Names are state names in the controller LoadModels assigned to the first
  /// model.
  /// </summary>
  public void playAnimation(String[] animation)
    {

        targetData.scenes[currentSceneInx].animationBool = true;
        if (currentAnimator != null)
        {
            if (!animationPlaying)
            {
                // With two names, Next(2) returns 0 or 1, so either state can play.
                currentAnimator.Play(animation[rand.Next(animation.Length)]);
                animationPlaying = true;
            }
            else
            {
                currentAnimator.Play("default_state");
                animationPlaying = false;
            }

        }
    }



  
   }
