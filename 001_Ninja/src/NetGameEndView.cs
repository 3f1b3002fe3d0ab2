/*
 * Shows the Elo result screen after an online match. NetGameEndStarter hands the match's score
 * calculator to the view before Init runs. Init fills either the win panel, with four score
 * components and their total, or the loss panel. The close controls stay hidden for two seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NetGameEndStarter : IWindowStarter {
	protected EloScroreCalculate eloScroreCalculate;

	public NetGameEndStarter(EloScroreCalculate eloScroreCalculate) {
		this.eloScroreCalculate = eloScroreCalculate;
	}

	public string GetGroup() {
		return "Net";
	}
	
	public string GetName() {
		return "NetGameEnd";
	}
	
	public void SetupModels(ViewController viewController) {
		(viewController as NetGameEndView).eloScroreCalculate = eloScroreCalculate;
	}
}

public class NetGameEndView : ViewController {
	public GameObject winRoot;
	public GameObject looseRoot;
	public List<GameObject> closeObjects;
	public UILabel winStreakeLabel;
	public UILabel winStreakeScoreLabel;
	public UILabel accuracyLabel;
	public UILabel accuracyScoreLabel;
	public UILabel maxComboLabel;
	public UILabel maxComboScoreLabel;
	public UILabel scoresLabel;
	public UILabel scoresScoreLabel;

	public UILabel scoresIncrementWinLabel;
	public UILabel scoresIncrementLooseScoreLabel;
	public UILabel eloLabel;

	[NonSerialized]
	public EloScroreCalculate eloScroreCalculate;

	public NetGameEndView() {
	}

	public override void Init() {
		base.Init();

		if(eloScroreCalculate.Win) {
			int winStreake, accuracy, maxCombo, scores;
			eloScroreCalculate.GetWinScores(out winStreake, out accuracy, out maxCombo, out scores);
			winStreakeLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_WinStreake"), PlayerController.Instance.PlayerInfo.NetWinStreake);
			winStreakeScoreLabel.text = "+" + winStreake;
			// Accuracy is shown as a floored percentage, for example 0.876 reads as 87.
			accuracyLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_Accuracy"), Mathf.FloorToInt(eloScroreCalculate.Accuracy * 100));
			accuracyScoreLabel.text = "+" + accuracy;
			maxComboLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_MaxCombo"), eloScroreCalculate.MaxCombo);
			maxComboScoreLabel.text = "+" + maxCombo;
			scoresLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_Scores"), eloScroreCalculate.Score);
			scoresScoreLabel.text = "+" + scores;
			
			// The total increment is shown only on the win panel; a loss shows the value from
			// GetLooseScore instead.
			scoresIncrementWinLabel.text = "+" + eloScroreCalculate.ScoresIncrement.ToString();
		} else {
			int looseScore = 0;
			eloScroreCalculate.GetLooseScore(out looseScore);
			scoresIncrementLooseScoreLabel.text = looseScore.ToString();
		}
		// The shown Elo is the player's current Elo minus this match's increment, for example 1520
		// - 20 = 1500.
		eloLabel.text = (PlayerController.Instance.PlayerInfo.EloScore - eloScroreCalculate.ScoresIncrement).ToString();

		winRoot.SetActive(eloScroreCalculate.Win);
		looseRoot.SetActive(!eloScroreCalculate.Win);

		scoresIncrementWinLabel.gameObject.SetActive(eloScroreCalculate.Win);
		scoresIncrementLooseScoreLabel.gameObject.SetActive(!eloScroreCalculate.Win);

		SetCloseObjectsActive(false);
		// The close controls come back two seconds after Init, so the result can't be dismissed at
		// once.
		LeanTween.delayedCall(2, () => {
			SetCloseObjectsActive(true);
		});
	}

	void SetCloseObjectsActive (bool active) {
		for (int i = 0; i < closeObjects.Count; i++) {
			closeObjects[i].SetActive(active);
		}
	}
}
