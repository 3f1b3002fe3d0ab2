/*
 * Models a tower that sinks steadily and is pushed back up by impulses. When its middle point
 * drops below the bottom point, it switches to the Fall position, plays a collapse and raises
 * OnTowerWasFallen at the end. Init or InitForSkin must run first, since the fall speed and the
 * middle point height come from the current skin model and wave settings. Falling is a chain of
 * 100-unit tweens, each starting the next when it completes, and CheckPosition runs on every
 * update of those tweens.
 */
using System;
using UnityEngine;

public class Tower : MonoBehaviourEx
{
    public enum TowerPosition
    {
        Normal,
        Fall
    }

    public event Action<TowerPosition> OnPositionChanged;

    public event Action OnTowerWasFallen;

    public TowerPosition Position { get { return position; } }

    public bool IsFalling { get { return isFalling; } }

    public Transform bottomPoint;
    public Transform middlePoint;
    public Transform shieldPoint;

    public Transform[] jumpPointsB;
    public Transform[] jumpPointsC;

    public TowerSkiner towerSkiner;

    public Camera shakeCamera;

    protected TowerPosition position;

    /// <summary>
    /// Local position at Awake. Impulses never lift the tower above this y, and resets return to it
    /// minus the starting offset.
    /// </summary>
    protected Vector3 orgPos;
    protected float impulseDelta;
    protected float impulseSpeed;
    protected bool isFalling;
    protected readonly static float moveDY = 100;
    protected float towerOriginalDelta;
    protected float fallSpeed;
    private SkinModel skinModel;

    /// <summary>
    /// World y of the bottom edge of the hero's box collider; e.g. a hero at y 500 with offset 10
    /// and height 80 gives 470.
    /// </summary>
    protected float UpPosY 
    {
        get
        {
            Transform heroTransform = SceneLayerHelper.GameController(gameObject.SceneLayer()).hero.transform;
            BoxCollider2D heroCollider = heroTransform.GetComponent<BoxCollider2D>();
            return heroTransform.position.y + heroCollider.offset.y - heroCollider.size.y / 2;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        orgPos = transform.localPosition;

        var towerSettings = CurrentGameState.Instance.GetModel<TowerSettingsModel>(TowerSettingsModel.Path);
        impulseDelta = towerSettings.TowerImpuseDelta;
        impulseSpeed = towerSettings.TowerImpuseSpeed;
        towerOriginalDelta = towerSettings.TowerOriginalDelta;           
    }

    /// <summary>
    /// Moves middle point to required position on tower based on height ratio
    /// </summary>
    /// <param name="towerHeightRatio">height on tower, 0 -- bottom point, 1 -- top point </param>
    private void SetMiddlePointPosition(float towerHeightRatio)
    {
        // Example: a bottom at 100, the hero's lower edge at 900 and a ratio of 0.25 put the
        // middle point at 300.
        float towerHeight = UpPosY - bottomPoint.transform.position.y;            

        float resultYPos = bottomPoint.transform.position.y + towerHeight * towerHeightRatio;

        middlePoint.transform.position = middlePoint.transform.position.Y(resultYPos);
    }

    private void OnSkinChanged()
    {
        skinModel = PlayerController.Instance.GetCurrentSkinModel();
    }

    public void OnWaveChanged()
    {
        var waveSettingInfo = SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();
        // The wave's fall speed is scaled by the skin. With no ninja wave info it is 0, and
        // StartMove then does nothing.
        fallSpeed = (waveSettingInfo != null ? waveSettingInfo.TowerFallSpeed : 0) * skinModel.TowerFallSpeedCoeff;
        SetMiddlePointActive();
    }

    private void SetMiddlePointActive()
    {
        bool active = true;
        // Zombie mode and boss waves hide the middle point, both here and in the skinner.
        if (SceneLayerHelper.GameController(SceneLayer).gameMode == Ninja.GameMode.Zombie)
            active = false;
        else
        {
            WavesSettingsModel.WaveNinjaInfo curWaveNinjaInfo = SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();
            if (curWaveNinjaInfo != null && curWaveNinjaInfo.IsBossLevel())
                active = false;
        }
        middlePoint.gameObject.SetActive(active);

        if (towerSkiner)
        {
            towerSkiner.SetMiddlePointActive(active);
            towerSkiner.UpdateMiddlePointPos();
        }
    }
        
    public void FailFall(float speed)
    {
        fallSpeed = speed;
        isFalling = true;
        DoFall();
    }

    public void Init()
    {
        PlayerController.Instance.PlayerInfo.OnSkinChanged += OnSkinChanged;
        OnSkinChanged();
        // The tower starts lowered by the configured offset below its Awake position.
        transform.localPosition += Vector3.down * towerOriginalDelta;
        if (towerSkiner)
        {
            towerSkiner.Init();
        }
        OnWaveChanged();
    }

    public void InitForSkin(string skinId)
    {
        skinModel = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + skinId);
        ReInit();
    }

    public void ReInit()
    {
        // Stops fall or impulse tweens and any camera shake before resetting.
        LeanTween.cancel(gameObject);
        LeanTween.cancel(shakeCamera.gameObject);
        shakeCamera.transform.localPosition = Vector3.zero;
        
        OnWaveChanged();

        isFalling = false;
        transform.localPosition = orgPos + Vector3.down * towerOriginalDelta;
        
        position = TowerPosition.Normal;

        middlePoint.transform.position += Vector3.down * 250;

        SetMiddlePointPosition(skinModel.DeathPointPositionTowerHeightRatio);
        SetMiddlePointActive();
    }

    public void StartMove()
    {
        // A zero speed would give an infinite step time in DoFall, so the tower stays still
        // instead.
        if (fallSpeed == 0)
        {            
            return;
        }        
        isFalling = true;
        DoFall();
    }

    public void StopMove()
    {
        LeanTween.cancel(gameObject);
        isFalling = false;
    }

    protected void DoFall()
    {
        LeanTween.cancel(gameObject);

        // Checked again because DoFall also runs from tween completions and after impulses.
        if (fallSpeed == 0)
        {
            return;
        }

        if (!isFalling)
        {
            return;
        }

        // Each step moves 100 units down; e.g. a fall speed of 50 units per second gives 2 s per
        // step.
        float dt = moveDY / fallSpeed;
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - moveDY, dt).setOnUpdate(OnUpdateFall).setOnComplete(DoFall);
    }

    public void Impulse(bool up)
    {
        LeanTween.cancel(gameObject);

        var oldY = transform.localPosition.y;
        // Capped at the Awake height, so an upward impulse near the top is shortened; e.g. a delta
        // of 60 from 30 below the top moves only 30.
        var newY = Mathf.Min(oldY + impulseDelta * (up ? +1 : -1), orgPos.y);

        // When the tower is already at the cap, an up impulse just resumes falling.
        if (up && oldY >= newY)
        {
            DoFall();
            return;
        }

        // The duration keeps the impulse speed constant; e.g. 30 units at 150 per second take 0.2
        // s.
        var dt = Mathf.Abs(newY - oldY) / impulseSpeed;

        // After the impulse, the position is checked once and the fall chain restarts.
        LeanTween.moveLocalY(gameObject, newY, dt).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            CheckPosition();
            DoFall();
        });
    }

    public void MoveUp(float time)
    {
        if (transform.localPosition.y > orgPos.y)
        {
            return;
        }
        LeanTween.cancel(gameObject);
        LeanTween.moveLocalY(gameObject, orgPos.y, time).setEase(LeanTweenType.easeOutQuad);
    }

    protected void MoveDown()
    {		
        LeanTween.cancel(gameObject);
        float dt = moveDY / fallSpeed; //время 100 пикселей (можно регулировками fallSpeed и moveDy настроить скорость падения при фейле)
			
        // The collapse moves 1000 units down over five step times, which is twice the normal fall
        // speed. Meanwhile the tower shakes sideways and the camera shakes, and the fallen event
        // fires when the move ends.
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - moveDY * 10, dt * 5).setOnComplete(OnTowerFallCompleted);
        transform.localPosition += Vector3.left * 15;
        LeanTween.moveLocalX(gameObject, 15, 0.05f).setEase(LeanTweenType.easeShake).setLoopPingPong();
        Tweeners.Shake(shakeCamera, 1f, 1f);
		
        // The sound is skipped while a cover-screen window is visible and in net scenes.
        if (InstancesManager.WindowsManager.VisibleViews.Find(w => w is ICoverScreenWindow) == null && !SceneLayerHelper.GameController(SceneLayer).NetScene)
            InstancesManager.AudioManager.PlaySoundInGroup(AudioGroups.Sounds, Sounds.tower_down);
    }

    private void OnTowerFallCompleted()
    {
        LeanTween.cancel(gameObject);
        if (OnTowerWasFallen != null)
        {
            OnTowerWasFallen();
        }
    }

    protected void OnUpdateFall(float f)
    {
        CheckPosition();
    }

    protected void CheckPosition()
    {
        var pos = GetPosition();
        // The event and the collapse fire only on a change, so a tower already in Fall does not
        // start MoveDown again.
        if (pos != position)
        {
            position = pos;
            if (OnPositionChanged != null)
            {
                OnPositionChanged(position);
            }

            if (position == TowerPosition.Fall)
            {
                //звук Падение башни
                MoveDown();
            }
        }
    }

    protected TowerPosition GetPosition()
    {
        if (middlePoint.position.y < bottomPoint.position.y)
        {
            return TowerPosition.Fall;
        }

        return TowerPosition.Normal;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unhooks the skin handler added in Init.
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= OnSkinChanged;
    }
}
