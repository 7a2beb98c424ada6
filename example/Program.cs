// Does what Unity and the device do for the scripts in src/: builds the scene they expect, runs the
// frames, puts markers in the camera's view, moves the camera and taps buttons from typed commands,
// and prints what the screen shows.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public static class Example
{
    // The scene of the app: the canvas, the AR camera and the two scripts, joined as in the editor.
    public static DefaultTrackableEventHandler BuildScene()
    {
        Engine.Reset();
        new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        new GameObject("ARCamera", typeof(Camera)).tag = "MainCamera";
        var handler = new GameObject("TrackableHandler").AddComponent<DefaultTrackableEventHandler>();
        handler.interfaceClass = new GameObject("UserInterface").AddComponent<UserInterfaceButtons>();
        return handler;
    }

    // Runs a command and the frames it takes; returns the screen, or a short line when nothing was done.
    public static string Run(string command)
    {
        var words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var argument = words.ElementAtOrDefault(1) ?? "";
        var inView = TrackerManager.Instance.GetStateManager().InView;
        var frames = 1;
        switch (words.FirstOrDefault())
        {
            case "see" when argument != "":
                inView.Add(new TrackableBehaviour { TrackableName = argument });
                break;
            case "vumark" when argument != "":
                inView.Add(new VuMarkBehaviour(argument));
                break;
            case "lose":
                inView.Clear();
                break;
            case "click":
                var button = Buttons().FirstOrDefault(b => Label(b) == argument);
                if (button == null)
                    return "no button " + argument;
                button.onClick.Invoke();
                break;
            case "camera" when argument.Split(' ').Select(w => float.TryParse(w, out var f) ? f : float.NaN).ToArray() is [var x, var y, var z] && !float.IsNaN(x + y + z):
                Camera.main.transform.position = new Vector3(x, y, z);
                break;
            case "wait" when double.TryParse(argument, out var seconds) && seconds >= 0:
                frames = (int)Math.Round(seconds * 60);
                break;
            default:
                return "commands: see NAME, vumark ID, lose, click LABEL, camera X Y Z, wait SECONDS";
        }
        for (var i = 0; i < frames; i++)
            Engine.Frame();
        return Screen();
    }

    public static IEnumerable<Button> Buttons() => GameObject.Find("Canvas").GetComponentsInChildren<Button>();

    static string Label(Button button) => button.gameObject.GetComponentInChildren<Text>().text;

    public static string Screen()
    {
        var models = GameObject.FindGameObjectsWithTag("Model");
        var lines = new List<string>
        {
            "scene: " + SceneManager.GetActiveScene().name,
            "buttons: " + string.Join(" | ", Buttons().Select(Label)),
        };
        lines.AddRange(models.Select(m => $"model {m.name} at {m.transform.position}"));
        var red = models.SelectMany(m => m.GetComponentsInChildren<Renderer>()).Where(r => r.sharedMaterial.color == Color.red);
        lines.Add("red: " + string.Join(", ", red.Select(r => r.gameObject.name)));
        lines.Add("animator: " + models.FirstOrDefault()?.GetComponent<Animator>()?.state);
        lines.AddRange(Engine.Windows.Select(w => $"window \"{w.title}\": {string.Join(" ", w.labels)}"));
        return string.Join("\n", lines);
    }

    static void Main()
    {
        BuildScene();
        Engine.Frame();
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine("> " + line + "\n" + Run(line));
    }
}
