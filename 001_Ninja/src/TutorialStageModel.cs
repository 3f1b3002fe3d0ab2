/*
 * A settings node for one tutorial stage. It says where the stage may run, which arrow, dark hole
 * and message window to show, whether the stage is non-blocking, whether it is complete, and which
 * child stages follow. Children are serialized as names. InitClone turns those names into model
 * links on the clone, so ChildrenModels is filled only on cloned stages.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class TutorialStageModel : DataNode, ICloneable
{
    // -- serialized properties --

    public enum RunningArea
    {
        Any, BeforeFirstGame, OnlyIngame
    }
    [JsonProperty]
    public RunningArea RunOnArea;

    [JsonProperty]
    public bool UseArrow;
    [JsonProperty]
    public TutorialArrow.TypeOfDirection Direction;
    [JsonProperty]
    public Ninja.Direction Inclination;
    [JsonProperty]
    public bool NonBlocking;

    [JsonProperty]
    public bool UseDarkHole;
    [JsonProperty]
    public float HoleSizeCoeff;

    [JsonProperty]
    public bool UseMessageWindow;
    [JsonProperty]
    public string MessageWindow;
    [JsonProperty]
    public string MessageID;

    [JsonProperty]
    public bool Complete;

    [JsonProperty]
    public List<string> Children;

    // -- not serialized fields --

    public List<SimpleModelLink<TutorialStageModel>> ChildrenModels;

    // -- methods --

    public TutorialStageModel()
        : base ("TutorialStage")
    {
        // The defaults give a stage that may run anywhere and shows a dark hole with size
        // coefficient 1.4, with no arrow and no message window.
        RunOnArea = RunningArea.Any;
        UseArrow = false;
        NonBlocking = false;
        UseDarkHole = true;
        HoleSizeCoeff = 1.4f;
        Direction = TutorialArrow.TypeOfDirection.ToBottom;
        Inclination = Ninja.Direction.Middle;
        UseMessageWindow = false;
        MessageWindow = string.Empty;
        MessageID = string.Empty;
        Complete = false;
        Children = new List<string>();
    }

    public TutorialStageModel(string name) : this()
    {
        // Name is set after the defaults, so it replaces the base name "TutorialStage".
        Name = name;
    }

    protected override void InitClone(DataNode clone)
    {
        base.InitClone(clone);

        TutorialStageModel stage = clone as TutorialStageModel;
        // The clone gets a new list rather than sharing one, with one link per child name in the
        // same order.
        stage.ChildrenModels = new List<SimpleModelLink<TutorialStageModel>>();
        for (int i= 0; i < Children.Count; i++)
        {
            stage.ChildrenModels.Add(new SimpleModelLink<TutorialStageModel>(Children[i]));
        }

    }
}
