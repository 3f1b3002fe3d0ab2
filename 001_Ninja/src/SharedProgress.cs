/*
 * Player progress that is saved and loaded as shared data: top score, network score and tutorial
 * state, with SyncProgressAlgorithm supplying its tag and deserializing it. Init copies values
 * from a game state, and ReplaceAllFromShared overwrites the local player with the stored values.
 * Sync merges in both directions, keeping the higher scores and a completed tutorial from either
 * side.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[JsonObject]
public class SharedProgress : ISharedData
{
    [JsonIgnore]
    public string Tag
    {
        get
        {
            return DataTag;
        }
    }

    /// <summary>
    /// Used both as the instance Tag and by SyncProgressAlgorithm, so the two agree on the key.
    /// </summary>
    public static string DataTag = "sharedProgress";

    public int TopScores;
    public int TopNetScores;
    public Dictionary<ItemModel.ItemType, CloneableList<InventoryModel.Item>> InventoryItems;
    public bool TutorialCompleted;

    public SharedProgress()
    {
    }

    public void Init(CurrentGameState source)
    {
        PlayerInfoModel playerInfo = source.GetModel("Player.PlayerInfo") as PlayerInfoModel;
        InventoryModel inventory = source.GetModel(InventoryModel.Path) as InventoryModel;

        TopScores = playerInfo.MaxScore;
        TopNetScores = playerInfo.EloScore;

        // The tutorial flag comes from the live player, not from the source state.
        TutorialCompleted = PlayerController.Instance.PlayerInfo.TutorialCompleted;
    }

    public void ReplaceAllFromShared()
    {
        PlayerController.Instance.PlayerInfo.MaxScore = TopScores;
        PlayerController.Instance.PlayerInfo.EloScore = TopNetScores;

        PlayerController.Instance.PlayerInfo.TutorialCompleted = TutorialCompleted;
    }

    public void Sync()
    {
        // e.g. stored 120 and local 150 leave both at 150.
        this.TopScores = PlayerController.Instance.PlayerInfo.MaxScore = Mathf.Max(TopScores, PlayerController.Instance.PlayerInfo.MaxScore);

        this.TopNetScores = PlayerController.Instance.PlayerInfo.EloScore = Mathf.Max(TopNetScores, PlayerController.Instance.PlayerInfo.EloScore);

        // True on either side becomes true on both; this merge never sets it back to false.
        TutorialCompleted = PlayerController.Instance.PlayerInfo.TutorialCompleted = PlayerController.Instance.PlayerInfo.TutorialCompleted || TutorialCompleted;
    }
}

public class SyncProgressAlgorithm : SyncAlgorithm
{
    public SyncProgressAlgorithm(Action<bool> OnSaved) : base(OnSaved)
    {
    }

    public SyncProgressAlgorithm(Action<string, ISharedData> OnSharedDataLoaded, Action<bool> OnSaved) :
        base(OnSharedDataLoaded, OnSaved)
    {
    }

    public SyncProgressAlgorithm(string UID, Action<string, ISharedData> OnSharedDataLoaded, Action<bool> OnSaved) :
        base(UID, OnSharedDataLoaded, OnSaved)
    {
    }

    public SyncProgressAlgorithm(string UID, bool OnlyLoad, Action<string, ISharedData> OnSharedDataLoaded, Action<bool> OnSaved) :
    base(UID, OnlyLoad, OnSharedDataLoaded, OnSaved)
    {
    }

    protected override string GetDataTag()
    {
        return SharedProgress.DataTag;
    }

    /// <summary>
    /// The default instance has zero scores and the tutorial flag set to false.
    /// </summary>
    protected override ISharedData AllocateDefault()
    {
        return new SharedProgress();
    }

    protected override ISharedData Deserialize(string data)
    {
        // Stored data is read as BSON into a SharedProgress.
        return Serialization.DeSerializeBSONFromData<SharedProgress>(data);
    }
}
