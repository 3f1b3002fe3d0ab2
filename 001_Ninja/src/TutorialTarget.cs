using UnityEngine;

/// <summary>
/// The behaviour of one tutorial stage: a component on a scene object of the level. TutorialController
/// finds it by its stage (see StageName) and calls Launch; the target calls Finish when its stage is
/// done, which marks the stage complete (saved with the player). A skip finishes it with cheatUsed,
/// so CheatUsed grants what the stage would have given.
/// </summary>
public class TutorialTarget : MonoBehaviour
{
    // Run-time links only (not serialized): the arrow window shown and the object it points at.
    protected GameObject ArrowTargetObject;
    protected TutorialArrowWindow tutorialArrowWindow;

    /// <summary>
    /// Between Launch and Finish.
    /// </summary>
    public bool Active { get; private set; }

    /// <summary>
    /// The stage that launched this target.
    /// </summary>
    public TutorialStageModel Tutorial { get; private set; }

    /// <summary>
    /// The name of the stage this target runs: its class name after "TutorialTarget" and an optional
    /// '_' (TutorialTarget01_BeforeFirstGame runs "01_BeforeFirstGame", TutorialTarget_Bomb runs "Bomb").
    /// </summary>
    public string StageName
    {
        get { return GetType().Name.Substring(nameof(TutorialTarget).Length).TrimStart('_'); }
    }

    public virtual void Launch(TutorialStageModel stage)
    {
        Tutorial = stage;
        Active = true;
        TutorialController.Launched(this);
    }

    public virtual void Finish(TutorialStageModel stage, bool cheatUsed = false)
    {
        if (cheatUsed)
        {
            CheatUsed();
        }
        Active = false;
        TutorialController.Complete(stage);
    }

    /// <summary>
    /// The stage was skipped: grant what it would have given.
    /// </summary>
    protected virtual void CheatUsed()
    {
    }
}
