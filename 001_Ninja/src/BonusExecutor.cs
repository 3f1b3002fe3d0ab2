/// <summary>
/// Base for a bonus button. Init looks up the game's bonus of bonusType and shows the object only
/// while that bonus exists and is active. Each execution rechecks IsActive until OnDestroy
/// unsubscribes.
/// </summary>
public class BonusExecutor : MonoBehaviourEx
{
	public BonusTypes bonusType;

	protected Ninja.Game gameController;
	protected Bonus bonus;

	public BonusExecutor ()
	{
	}

	public virtual void Init(Ninja.Game gameController)
	{
		this.gameController = gameController;
		this.bonus = gameController.GetBonus (bonusType);
		gameObject.SetActive (bonus != null && bonus.IsActive);
		if (!gameObject.activeSelf) {
			return;
		}
		if (bonus != null) {
			bonus.onExecute += Bonus_onExecute;
		}
	}

	protected virtual void Bonus_onExecute (global::Bonus b, float coeff)
	{
		gameObject.SetActive (bonus.IsActive);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		if (bonus != null) {
			bonus.onExecute -= Bonus_onExecute;
		}
	}
}
