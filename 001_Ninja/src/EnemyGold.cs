/*
 * Turns an enemy gold while attached by swapping its skeleton to the gold skin, and reverts the
 * skin when pooled. Drop credits a coin in standalone mode, flying a pooled coin from the enemy's
 * screen position into the GUI bonus grid, plays the coin sound outside net scenes, and shows the
 * gold effect, pooling the component only when the effect finishes.
 */
using UnityEngine;
using Ninja;

public class EnemyGold : EnemyComponent 
{
    public GoldEffect effect;

    public FlightCoin coinTemplate;

    public override void Init(RegularEnemy enemy)
    {
        base.Init(enemy);
        
        RegularEnemy.UpdateSkeletonSkin(enemy.skeleton, enemy.goldSkeleton, true);
        effect.gameObject.SetActive(false);
    }

    public override void Drop()
    {
        // base.Drop is not called, so enemy stays bound until OnPush, which needs it to restore
        // the normal skin.
        Game gameController = SceneLayerHelper.GameController(effect.gameObject.SceneLayer());

        if (gameController.netMode == NetMode.Standalone)
        {
            (gameController.ScoreCalculate as FullNinjaScoresCalculate).GoldCollected++;
            FlightCoin flightCoin = ElementsFactory.Instance.poolManagerGUI.PopOrCreate<FlightCoin>(coinTemplate);
            flightCoin.transform.parent = gameController.GameInterface.miniBonusesGrid.transform;
            // Maps the point seen by the game camera to the matching point for the GUI camera;
            // local z is zeroed afterwards.
            flightCoin.transform.position = Extensions.CamToCam_ConvertPosition(transform.position, 
                    gameObject.SceneLayer().mainCamera, 
                    flightCoin.gameObject.SceneLayer().mainCamera, 1f);

            flightCoin.transform.localPosition = flightCoin.transform.localPosition.Z(0);
            flightCoin.transform.localScale = Vector3.one;
            flightCoin.Init(1, false, true);
        }

        if (!gameController.NetScene)
        {
            InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "coin_1");
        }

        effect.gameObject.SetActive(true);
        effect.transform.position = transform.position;
        effect.gameObject.transform.position = effect.gameObject.transform.position.Z(50);
        effect.Execute(Push);
    }

    public override void OnPush()
    {
        if (enemy != null)
        {
            RegularEnemy.UpdateSkeletonSkin(enemy.skeleton, enemy.goldSkeleton, false);
        }
        enemy = null;
        base.OnPush();
    }
}
