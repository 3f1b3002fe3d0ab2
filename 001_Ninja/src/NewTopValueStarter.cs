/*
 * Opens the NewTopValueWindow from the Game group and hands it the round's score calculator.
 */
using UnityEngine;

public class NewTopValueStarter : IWindowStarter {
	FullNinjaScoresCalculate scoreCalculate;

	public NewTopValueStarter(FullNinjaScoresCalculate scoreCalculate) {
		this.scoreCalculate = scoreCalculate;
	}

	public string GetGroup() {
		return "Game";
	}
	
	public string GetName() {
		return "NewTopValueWindow";
	}
	
	public void SetupModels(ViewController viewController) {
		(viewController as NewTopValueView).scoreCalculate = scoreCalculate;
	}
}
