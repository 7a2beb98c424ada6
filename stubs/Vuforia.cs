// Stand-in for the Vuforia AR SDK, whose tracker needs a device's camera: recognising a marker in the
// camera's picture is not rebuilt. The targets that the caller puts in InView are the ones in view.
namespace Vuforia
{
    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new();
        readonly StateManager stateManager = new();
        public StateManager GetStateManager() => stateManager;
    }

    public class StateManager
    {
        public readonly List<TrackableBehaviour> InView = new();
        readonly VuMarkManager vuMarkManager;

        public StateManager() => vuMarkManager = new(this);
        public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours() => InView.ToList();
        public VuMarkManager GetVuMarkManager() => vuMarkManager;
    }

    public class VuMarkManager
    {
        readonly StateManager stateManager;
        internal VuMarkManager(StateManager stateManager) => this.stateManager = stateManager;
        public IEnumerable<VuMarkBehaviour> GetActiveBehaviours() => stateManager.InView.OfType<VuMarkBehaviour>().ToList();
    }

    public class TrackableBehaviour
    {
        public string TrackableName { get; init; }
    }

    public class VuMarkBehaviour : TrackableBehaviour
    {
        public VuMarkBehaviour(string instanceId) => VuMarkTarget = new() { InstanceId = new() { StringValue = instanceId } };
        public VuMarkTarget VuMarkTarget { get; }
    }

    public class VuMarkTarget
    {
        public InstanceId InstanceId { get; init; }
    }

    public class InstanceId
    {
        public string StringValue { get; init; }
    }
}
