/*
 * Hands a quality-to-probability dictionary to the "ProbabilitiesWindow" view in group
 * "MessageWindow". SetupModels stores that same dictionary reference on the
 * ProbabilitiesWindowView.
 */
using System.Collections.Generic;

public class ProbabilitiesWindowStarter : IWindowStarter
{
	Dictionary<ItemQualityTypes, float> qualityPossibilities;

	public ProbabilitiesWindowStarter(Dictionary<ItemQualityTypes, float> qualityPossibilities)
	{
		this.qualityPossibilities = qualityPossibilities;
	}

	public string GetGroup()
	{
		return "MessageWindow";
	}

	public string GetName()
	{
		return "ProbabilitiesWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		var probabilitiesWindow = viewController as ProbabilitiesWindowView;
		probabilitiesWindow.QualityPossibilities = qualityPossibilities;
	}
}
