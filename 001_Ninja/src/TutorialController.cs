using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial. The stages are the TutorialStageModel nodes of the data group "Tutorial", in data
/// order; their Complete flag is saved with the player, so a stage runs once. The stages that run in the
/// menu or before the first game form the chain, run one at a time (the current stage is the first one
/// not complete); the OnlyIngame stages are hints that LaunchIngameTutorials starts in each round. Each
/// stage is run by its TutorialTarget, a component in the level found by TutorialTarget.StageName.
/// </summary>
public static class TutorialController
{
    public const string StagesGroup = "Tutorial";

    // Targets launched in this run, so they are found even while their object is inactive.
    static readonly List<TutorialTarget> launched = new List<TutorialTarget>();

    static List<TutorialStageModel> Stages
    {
        get { return CurrentGameState.Instance.GetAllModelsInGroup<TutorialStageModel>(StagesGroup); }
    }

    static bool InChain(TutorialStageModel stage)
    {
        return stage.RunOnArea != TutorialStageModel.RunningArea.OnlyIngame;
    }

    /// <summary>
    /// The current stage of the chain, null once the chain is done.
    /// </summary>
    public static TutorialStageModel FirstUncompleted()
    {
        return Stages.Find(s => !s.Complete && InChain(s));
    }

    /// <summary>
    /// A stage missing from the data counts as complete.
    /// </summary>
    public static bool IsComplete(string stageName)
    {
        TutorialStageModel stage = CurrentGameState.Instance.GetModel<TutorialStageModel>(StagesGroup + "." + stageName);
        return stage == null || stage.Complete;
    }

    /// <summary>
    /// Any: the chain is not done. BeforeFirstGame: its current stage runs before the first game.
    /// OnlyIngame: an in-game hint is not complete yet.
    /// </summary>
    public static bool IsTutorialActive(TutorialStageModel.RunningArea area)
    {
        if (area == TutorialStageModel.RunningArea.OnlyIngame)
        {
            return Stages.Exists(s => !s.Complete && !InChain(s));
        }
        TutorialStageModel current = FirstUncompleted();
        return current != null && (area == TutorialStageModel.RunningArea.Any || current.RunOnArea == area);
    }

    /// <summary>
    /// Launches the current stage's target (a target that is already running ignores it).
    /// </summary>
    public static void ExecuteCurrent()
    {
        TutorialStageModel stage = FirstUncompleted();
        if (stage != null)
        {
            Launch(stage);
        }
    }

    /// <summary>
    /// Launches the target of every in-game hint not complete yet.
    /// </summary>
    public static void LaunchIngameTutorials()
    {
        foreach (TutorialStageModel stage in Stages)
        {
            if (!stage.Complete && !InChain(stage))
            {
                Launch(stage);
            }
        }
    }

    /// <summary>
    /// Finishes the stage through its running target (which cleans up, and grants the stage when
    /// cheatUsed); a stage whose target is not running is only marked complete.
    /// </summary>
    public static void Finish(TutorialStageModel stage, bool cheatUsed)
    {
        if (stage == null)
        {
            return;
        }
        TutorialTarget target = FindTarget(stage);
        if (target != null && target.Active)
        {
            target.Finish(stage, cheatUsed);
        }
        else
        {
            Complete(stage);
        }
    }

    public static void FinishCurrent(bool cheatUsed)
    {
        Finish(FirstUncompleted(), cheatUsed);
    }

    /// <summary>
    /// Marks the whole chain complete (the in-game hints are kept).
    /// </summary>
    public static void ResolveAll()
    {
        foreach (TutorialStageModel stage in Stages)
        {
            if (InChain(stage))
            {
                stage.Complete = true;
            }
        }
        Complete(null);
    }

    /// <summary>
    /// The stages whose targets are running.
    /// </summary>
    public static List<TutorialStageModel> GetActive()
    {
        launched.RemoveAll(t => t == null);
        return launched.FindAll(t => t.Active).ConvertAll(t => t.Tutorial);
    }

    internal static void Launched(TutorialTarget target)
    {
        if (!launched.Contains(target))
        {
            launched.Add(target);
        }
    }

    /// <summary>
    /// Marks the stage complete and saves; once the chain is done, the player's TutorialCompleted is set.
    /// </summary>
    internal static void Complete(TutorialStageModel stage)
    {
        if (stage != null)
        {
            stage.Complete = true;
        }
        if (FirstUncompleted() == null)
        {
            PlayerController.Instance.PlayerInfo.TutorialCompleted = true;
        }
        InstancesManager.PlayersManager.Save();
    }

    static void Launch(TutorialStageModel stage)
    {
        TutorialTarget target = FindTarget(stage);
        if (target == null)
        {
            Debug.LogWarning("TutorialController: no TutorialTarget in the scene for the stage " + stage.Name);
            return;
        }
        target.Launch(stage);
    }

    static TutorialTarget FindTarget(TutorialStageModel stage)
    {
        launched.RemoveAll(t => t == null);
        TutorialTarget found = launched.Find(t => t.StageName == stage.Name);
        if (found != null)
        {
            return found;
        }
        foreach (TutorialTarget target in Object.FindObjectsOfType<TutorialTarget>())
        {
            if (target.StageName == stage.Name)
            {
                return target;
            }
        }
        return null;
    }
}
