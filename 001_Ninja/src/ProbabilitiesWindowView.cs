/*
 * Window that shows the drop chances of the Normal, Rare and Legendary qualities as percentages in
 * a localized message.
 */
using System;
using System.Collections.Generic;

public class ProbabilitiesWindowView : ViewController
{
	const string messageLocalization = "ID_Text_ProbabilitiesWindow_Message";
	public UILabel message;
	public Dictionary<ItemQualityTypes, float> QualityPossibilities;

	public override void Init()
	{
		base.Init();
		// Each fraction is turned into a percentage rounded to two decimals; for example, 0.0512
		// becomes 5.12. All three quality keys must be present in the dictionary.
		message.text = string.Format(LocalizationManager.GetLocalizedString(messageLocalization),
			(float)System.Math.Round(QualityPossibilities[ItemQualityTypes.Normal] * 100f, 2),
			(float)System.Math.Round(QualityPossibilities[ItemQualityTypes.Rare] * 100f, 2),
			(float)System.Math.Round(QualityPossibilities[ItemQualityTypes.Legendary] * 100f, 2));
	}
}
