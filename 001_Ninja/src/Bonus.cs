/*
 * Base class for the bonuses tied to the current skin. Init decides from the game mode and the
 * skin's equipped bonus items whether the bonus is active and at what level. Execute raises
 * onExecute with a level for any listeners. Subclasses supply Type and may override readiness,
 * execution and the description text. gameController must be assigned before Init, because Init
 * reads its gameMode.
 */
using System;
using UnityEngine;

public abstract class Bonus : MonoBehaviourEx
{
    public event Action<Bonus, float> onExecute;

    protected bool isActive;
    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }
    public virtual bool IsReady { get { return true; } }

    protected Ninja.Game gc;
    public Ninja.Game gameController
    {
        protected get { return gc; }
        set { gc = value; }
    }

    public abstract BonusTypes Type { get; }
    protected int lvl;
    public int Lvl
    {
        get { return lvl; }
    }

    protected Bonus() { }

    public virtual void Init(bool newGame, bool netGame)
    {
        var skinModel = PlayerController.Instance.GetCurrentSkinModel();
        var skinData = skinModel.GetData();
        // A bonus is active only in arcade mode and only when the current skin has an equipped
        // item of this type whose count is above zero.
        IsActive = gameController.gameMode == Ninja.GameMode.ArcadeMode && skinData.IsBonusOn(Type);
        if (IsActive)
        {
            var bonus = skinData.GetBonusModel(Type) as BonusInventoryItem;
            var model = bonus.Model as BonusItemModel;
            // The level comes from the item's accumulated Value and the model's RareValue. When
            // the bonus is inactive, lvl keeps whatever value it had before.
            lvl = BonusItemModel.GetLevel(bonus.Value, model.RareValue);
        }
    }

    public virtual void DeInit()
    { }

    public void Execute()
    {
        Execute(Lvl);
    }

    public virtual void Execute(float lvl)
    {
        if (onExecute != null)
            onExecute(this, lvl);
    }

    public virtual string GetPowerDescription(string descr, int lvl)
    {
        return LocalizationManager.GetLocalizedString(descr);
    }
}
