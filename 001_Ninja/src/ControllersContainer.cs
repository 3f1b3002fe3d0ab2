/// <summary>
/// Static Instance points to whichever container last ran Awake; Game is assigned on the component.
/// </summary>
public class ControllersContainer : MonoBehaviourEx {
    private static ControllersContainer instance;
    public Ninja.Game Game;
    public static ControllersContainer Instance {
        get { return instance; }
    }

    protected override void Awake() {
        base.Awake();
        instance = this;
    }
}
