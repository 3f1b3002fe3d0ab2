/// <summary>
/// Opens ChooseSkinWindow in the Shop group and hands the view a bonus type to focus on, which the
/// parameterless constructor leaves at the enum default.
/// </summary>
public class ChooseSkinStarter : IWindowStarter
{
	private BonusTypes focusOnBonusType;

	public ChooseSkinStarter()
	{
	}

	public ChooseSkinStarter(BonusTypes focusOnBonusType)
	{
		this.focusOnBonusType = focusOnBonusType;
	}

	public string GetGroup()
	{
		return "Shop";
	}

	public string GetName()
	{
		return "ChooseSkinWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		(viewController as ChooseSkinView).FocusOnBonusType = focusOnBonusType;
	}
}
