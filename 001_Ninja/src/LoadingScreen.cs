/*
 * Shows a full-screen sprite while the first level loads. Start stretches the sprite, waits three
 * end-of-frame yields, then asks the levels manager to follow the "StartGame" way. When
 * OnLevelLoaded fires, the handler unsubscribes and calls Hide, which fades the sprite out and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviourEx {

    tk2dSprite sprite;

    protected override void Awake()
    {
        base.Awake();

        sprite = Sprite as tk2dSprite;

        LevelsManager.OnLevelLoaded += LevelsManager_OnLevelLoaded;
    }

    void LevelsManager_OnLevelLoaded(LevelsManager.Level obj)
    {
        // Removing the handler here keeps later level loads from calling Hide again. OnDestroy
        // removes it too, for when the object is destroyed before any load.
        LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
        Hide();
    }

    public IEnumerator Start()
    {
        sprite.MakeFullScreen();

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        InstancesManager.LevelsManager.GoByWay("StartGame");
    }

    public void Hide()
    {
        // Fades alpha to 0 over 0.5 seconds after a 1 second delay, using estimated time, then
        // destroys this object.
        Tweeners.TweenSpriteAlpha(sprite, 0, 0.5f).setDelay(1).setDontDestroyOnClearAll().setUseEstimatedTime().setOnComplete(delegate {
            Destroy(gameObject);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
    }
}
