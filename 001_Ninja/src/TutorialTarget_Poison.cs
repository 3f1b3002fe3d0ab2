/*
 * A single-player tutorial step: the first time the hero becomes drunk, it places an arrow on the
 * drunk effect, slows time and finishes immediately. The arrow stays until the drunk state ends.
 */
using Ninja;

public class TutorialTarget_Poison : TutorialTarget
{
    public string MessageID = string.Empty;

    Game gameController;
    public override void Launch(TutorialStageModel stage)
    {
        base.Launch(stage);

        gameController = Game.StandaloneInstance;
        // Removing the handlers first means a repeated Launch never hooks them twice, and
        // multiplayer is left with none.
        gameController.hero.OnBecameDrunk -= OnBecameDrunk;
        gameController.OnGameEnd -= OnGameEnd;

        if (gameController.netMode != NetMode.SinglePlayer)
        {
            return;
        }

        gameController.hero.OnBecameDrunk += OnBecameDrunk;
        gameController.OnGameEnd += OnGameEnd;
    }

    void OnGameEnd(bool win, DeathType deathType)
    {
        gameController.OnGameEnd -= OnGameEnd;
        gameController.hero.OnBecameDrunk -= OnBecameDrunk;
    }

    void OnBecameDrunk()
    {
        gameController.hero.OnBecameDrunk -= OnBecameDrunk;
        gameController.OnGameEnd -= OnGameEnd;
        // The end-of-drunk hook stays in place after Finish so it can still hide the arrow.
        gameController.hero.OnEndDrunk += OnEndDrunk;

        ArrowTargetObject = gameController.hero.drunkEffect.gameObject;
        tutorialArrowWindow = TutorialArrow.ShowObject(ArrowTargetObject, TutorialArrow.TypeOfDirection.ToBottom, MessageID, 180);
        GameTimeManager.SlowStart(4, 0.1f);
        // The step is complete as soon as the drunk state first appears. The arrow itself is
        // removed later by OnEndDrunk.
        Finish(Tutorial);
    }

    void OnEndDrunk()
    {
        gameController.hero.OnEndDrunk -= OnEndDrunk;
        TutorialArrow.HideObject();
    }
}
