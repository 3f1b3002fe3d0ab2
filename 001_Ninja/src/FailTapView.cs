/*
 * Flashes a frame briefly each time an enemy is failed and closes itself when the game ends.
 */
using UnityEngine;
using System;
using Ninja;

/// <summary>
/// Class FailTapView.
/// </summary>
public class FailTapView : ViewController
{
	public UIWidget frame;
	[NonSerialized]
	public Ninja.Game gameController;
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		// Removing before adding keeps one subscription per handler even if Init runs again.
		gameController.OnGameEnd -= GameController_OnGameEnd;
		gameController.OnGameEnd += GameController_OnGameEnd;
		gameController.OnEnemyFailed -= OnFailEnemy;
		gameController.OnEnemyFailed += OnFailEnemy;
		frame.alpha = 0;
	}

	void GameController_OnGameEnd (bool win, DeathType deathType)
	{
		Close ();
	}

	void OnFailEnemy (Enemy e)
	{
		LeanTween.cancel (this.frame.gameObject);
		// Fades the frame up to half opacity in 0.05 s, then back to zero in 0.05 s. Cancelling
		// first restarts the flash when failures come quickly.
		Tweeners.TweenUIWidgetAlpha (this.frame, 0.5f, 0.05f).setOnComplete (()=>{
			Tweeners.TweenUIWidgetAlpha (this.frame, 0f, 0.05f);
		});
	}

	protected override void DeInit (bool fromDestroy)
	{
		base.DeInit (fromDestroy);
		if (gameController != null) {
			gameController.OnGameEnd -= GameController_OnGameEnd;
			gameController.OnEnemyFailed -= OnFailEnemy;
		}
	}
}
