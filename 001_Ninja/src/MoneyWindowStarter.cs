/// <summary>
/// Carries the currency choice, the shop-origin flag and the goldFor tag to the "MoneyWindow" view
/// in group "Shop". SetupModels copies them onto the view, which must be a MoneyWindowView.
/// </summary>
public class MoneyWindowStarter : IWindowStarter
{
	bool isCrystals;
	int count;
	bool fromShop;
	string goldFor;

	public MoneyWindowStarter(bool isCrystals, bool fromShop, string goldFor)
	{
		this.isCrystals = isCrystals;
		this.fromShop = fromShop;
		this.goldFor = goldFor;
	}

	public string GetGroup()
	{
		return "Shop";
	}

	public string GetName()
	{
		return "MoneyWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		var moneyWindow = viewController as MoneyWindowView;
		moneyWindow.isCrystals = isCrystals;
		moneyWindow.fromShop = fromShop;
		moneyWindow.goldFor = goldFor;
	}
}
