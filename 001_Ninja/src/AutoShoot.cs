/*
 * Fires the gun automatically at random intervals: each shot picks left or right at random and
 * uses the current wave's shell speed, then schedules the next shot with a delayed call on this
 * object, so cancelling its tweens ends the chain.
 */
using UnityEngine;

public class AutoShoot : MonoBehaviourEx
{
    public NinjaShooterController gun;
    public bool slowMode = false;

    protected bool isShooting;

    protected WavesSettingsModel.WaveZombieInfo CurWaveInfo
    {
        get { return SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveZombieInfo>(); }
    }
	
    public void StartShoot()
    {
        // Stops a second call from starting another, overlapping chain of shots.
        if (isShooting)
            return;

        isShooting = true;
        LeanTween.delayedCall(gameObject, GetPause(true), Shoot);
    }

    private void Shoot()
    {
        gun.Shoot(Randomizer.GetRandOneMinusOne() > 0 ? Ninja.Direction.Left : Ninja.Direction.Right,
                  CurWaveInfo.ShellSpeed, 
                  slowMode);
        LeanTween.delayedCall(gameObject, GetPause(false), Shoot);
    }

    private float GetPause(bool startPause)
    {
        return Randomizer.GetRandValue(CurWaveInfo.AutoPauseMin, CurWaveInfo.AutoPauseMax) + (startPause ? CurWaveInfo.AutoStartPause : 0);
    }

    public void StopShoot()
    {
        isShooting = false;
        LeanTween.cancel(gameObject);
    }
}
