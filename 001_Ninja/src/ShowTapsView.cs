/*
 * Tap-hint overlay for a game: the left and right hints fade in and out alternately until the
 * player first shoots or the game ends, and either event closes the window. In net mode an extra
 * net hint is shown and the width is split three ways instead of two.
 */
using UnityEngine;
using System;
using Ninja;

public class ShowTapsView : ViewController 
{
    #region Variables

    public UISprite right;
    public UISprite left;
    public UIGrid GridTap;
    public UISprite NetTapSprite;

    #endregion

    [NonSerialized]
    public Ninja.Game gameController;

    #region ViewController implementation

	public override void Init()
    {
        base.Init();
        // Each hint pulses 0.5 s each way; the left one starts 0.5 s later so the two alternate,
        // and ignoring time scale keeps them moving while the game is paused.
        Tweeners.TweenUIWidgetAlpha(right, 0f, 1f , 0.5f).setLoopPingPong().setIgnoreTimeScale(true);
        Tweeners.TweenUIWidgetAlpha(left, 0f, 1f, 0.5f).setDelay(0.5f).setLoopPingPong().setIgnoreTimeScale(true);

        gameController.OnGameEnd += OnGameEnd;
        gameController.gun.OnShoot += Gun_OnShoot;

        bool isNetMode = gameController.netMode == Ninja.NetMode.Net;
        NetTapSprite.gameObject.SetActive(isNetMode);

        float aspectRatio = (float)Screen.height / Screen.width;

        //Dividing by Game Display Area Width by Grid Contents Amount (2 leftright , 3 leftout & nonet)
        //Rounding it because of Pixel Perfect laws.
        int gridWidth = Mathf.RoundToInt((InstancesManager.WindowsManager.UIRoot.manualWidth / ( isNetMode ? 3 : 2 ) ) * InstancesManager.Settings.gameReferenceRatio / aspectRatio);

        // Example: a manualWidth of 1280 in net mode gives 1280/3 = 426 by integer division; a
        // reference ratio of 1.5 over an aspect ratio of 1.5 leaves 426.
        left.width = gridWidth;
        right.width = gridWidth;

        GridTap.cellWidth = gridWidth;
        GridTap.Reposition();
    }

    private void OnGameEnd(bool win, DeathType deathType)
    {
        Close();
    }

    private void Gun_OnShoot(Shell shell, Ninja.Direction direction, float speed)
    {
        Close();
    }

    /// <summary>
    /// Cancels the pulsing tweens and drops the gun and game-end handlers; dropping them is skipped
    /// when the controller or its hero is gone.
    /// </summary>
    protected override void DeInit(bool fromDestroy) 
    {
		base.DeInit(fromDestroy);

        if (right != null)
        {
            LeanTween.cancel(right.gameObject);
        }
        if (left != null)
        {
            LeanTween.cancel(left.gameObject);
        }
        if (gameController != null && gameController.hero != null)
        {
            gameController.gun.OnShoot -= Gun_OnShoot;
            gameController.OnGameEnd -= OnGameEnd;
        }
    }

	#endregion
}
