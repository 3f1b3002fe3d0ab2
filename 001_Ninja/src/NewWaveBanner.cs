/*
 * Animates a wave banner. A background sprite and two labels slide in from an offset on the left
 * to local X 0, hold for a pause, then slide out to the right, while decorative shurikens spin and
 * cross to the mirrored side. Initialize(groundPos) must run first because it records the original
 * local positions that the parameterless Initialize uses to park everything before each Show. Show
 * picks boss or normal text for the current wave, and the custom-message variants take the given
 * text instead. OnShow, OnHide and OnHideCompleted report the stages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewWaveBanner : MonoBehaviourEx
{
    [Serializable]
    public class Shuriken
    {
        public GameObject shuriken;

        public float rotation = 1f;

        private Vector3 orgPos = Vector3.zero;

        /// <summary>
        /// Must run before Reset, otherwise Reset puts the shuriken at the local origin.
        /// </summary>
        public void Init()
        {
            orgPos = shuriken.transform.localPosition;
        }

        /// <summary>
        /// Cancelling first stops the looping spin and the crossing tween left from a previous
        /// show, so neither overwrites the restored position.
        /// </summary>
        public void Reset()
        {
            LeanTween.cancel(shuriken);
            shuriken.transform.localPosition = orgPos;
        }
    }

    public event Action<NewWaveBanner> OnShow;

    public event Action<NewWaveBanner> OnHide;

    public event Action<NewWaveBanner> OnHideCompleted;

    /// <summary>
    /// Durations in seconds: showTime for sliding in, pauseTime or startPauseTime for holding, and
    /// hideTime for sliding out.
    /// </summary>
    public float showTime;

    public float pauseTime;

    public float startPauseTime;

    public float hideTime;

    /// <summary>
    /// Waves numbered up to this value hold for startPauseTime instead of pauseTime.
    /// </summary>
    public int startWaveNumber;

    public tk2dSprite back;

    public TextMesh levelLabel;

    public TextMesh descriptionLabel;

    public List<Shuriken> surikens;

    /// <summary>
    /// Captured once in Initialize(groundPos) and zero until then.
    /// </summary>
    protected Vector3 backOrgPos = Vector3.zero;

    protected Vector3 levelLabelOrgPos = Vector3.zero;

    protected Vector3 descriptionLabelOrgPos = Vector3.zero;

    /// <summary>
    /// Places the banner at groundPos and records the start positions; call this once before any
    /// Show.
    /// </summary>
    public void Initialize(Vector3 groundPos)
    {
        transform.position = groundPos;
        backOrgPos = back.transform.localPosition;
        levelLabelOrgPos = levelLabel.transform.localPosition;
        descriptionLabelOrgPos = descriptionLabel.transform.localPosition;
        for (int i = 0; i < surikens.Count; i++)
        {
            surikens[i].Init();
        }
        Initialize();
    }

    protected void Initialize()
    {
        // Asks the wave controller for the current wave. A boss wave shows only the boss header
        // and hides the description.
        WavesSettingsModel.WaveNinjaInfo curWaveInfo = ControllersContainer.Instance.Game.WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();
        if (curWaveInfo != null && curWaveInfo.IsBossLevel())
        {
            levelLabel.text = InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_WaveNumber_Boss", true);
            descriptionLabel.gameObject.SetActive(false);
        }
        else
        {
            levelLabel.text = InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_WaveNumber", true);
            descriptionLabel.text = InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_WaveNumber_Description", true);
            descriptionLabel.gameObject.SetActive(true);
        }
        // The offset is twice the background's X scale to the left, so a scale of 1.5 gives (-3,
        // 0, 0) with z left at zero.
        Vector3 offscreenOffset = Vector2.left * back.scale.x * 2f;
        back.transform.localPosition = backOrgPos + offscreenOffset;
        levelLabel.transform.localPosition = levelLabelOrgPos + offscreenOffset;
        descriptionLabel.transform.localPosition = descriptionLabelOrgPos + offscreenOffset;
        for (int i = 0; i < surikens.Count; i++)
        {
            surikens[i].Reset();
        }
    }

    public void Show(int wave)
    {
        gameObject.SetActive(true);
        Initialize();
        // With startWaveNumber 2, waves 1 and 2 hold for startPauseTime and wave 3 onward holds
        // for pauseTime.
        float curPauseTime = ((wave <= startWaveNumber) ? startPauseTime : pauseTime);
        // Targets are absolute local X 0, not the recorded positions. The labels start after 20%
        // and 25% of showTime, so with showTime 1 the header lands at 1.2 s and the description at
        // 1.25 s.
        LeanTween.moveLocalX(back.gameObject, 0f, showTime);
        LeanTween.moveLocalX(levelLabel.gameObject, 0f, showTime).setDelay(showTime * 0.2f).setOnComplete(delegate
        {
            // After landing, the header creeps to X 10 during the pause.
            LeanTween.moveLocalX(levelLabel.gameObject, 10f, curPauseTime);
        });
        LeanTween.moveLocalX(descriptionLabel.gameObject, 0f, showTime).setDelay(showTime * 0.25f);
        // Shurikens animate only when no optimization is needed; otherwise they stay at their
        // reset positions.
        if (!Platformer.IsOptimizationNeeded())
        {
            for (int i = 0; i < surikens.Count; i++)
            {
                LeanTween.rotateAroundLocal(surikens[i].shuriken, Vector3.forward, 360f, surikens[i].rotation).setLoopClamp();
                // Crosses to the mirrored X over the banner's whole lifetime: show plus pause plus
                // hide.
                LeanTween.moveLocalX(surikens[i].shuriken, -surikens[i].shuriken.transform.localPosition.x, showTime + curPauseTime + hideTime);
            }
        }
        if (this.OnShow != null)
        {
            this.OnShow(this);
        }
        // Hide starts once the background has arrived and the pause has passed, at showTime +
        // curPauseTime.
        LeanTween.delayedCall(showTime + curPauseTime, delegate
        {
            Hide();
        });
    }

    /// <summary>
    /// Everything moves to an absolute local X of twice the background scale. OnHide fires at once.
    /// Only the background tween's completion deactivates the banner and raises OnHideCompleted.
    /// </summary>
    private void Hide()
    {
        float x = back.scale.x * 2f;
        LeanTween.moveLocalX(back.gameObject, x, hideTime).setOnComplete(delegate
        {
            gameObject.SetActive(false);
            if (this.OnHideCompleted != null)
            {
                this.OnHideCompleted(this);
            }
        });
        LeanTween.moveLocalX(levelLabel.gameObject, x, hideTime);
        LeanTween.moveLocalX(descriptionLabel.gameObject, x, hideTime);
        if (this.OnHide != null)
        {
            this.OnHide(this);
        }
    }

    /// <summary>
    /// Header and message are localization keys, and isLong selects startPauseTime. Unlike Show,
    /// this skips Initialize, so the pieces slide from wherever they were left.
    /// </summary>
    public void ShowCustomMessage(string header, string message, bool isLong = false)
    {
        gameObject.SetActive(true);
        levelLabel.text = LocalizationManager.GetLocalizedString(header, true);
        descriptionLabel.text = LocalizationManager.GetLocalizedString(message, true);
        descriptionLabel.gameObject.SetActive(true);
        float curPauseTime = ((!isLong) ? pauseTime : startPauseTime);
        LeanTween.moveLocalX(back.gameObject, 0f, showTime);
        LeanTween.moveLocalX(levelLabel.gameObject, 0f, showTime).setDelay(showTime * 0.2f).setOnComplete(delegate
        {
            LeanTween.moveLocalX(levelLabel.gameObject, 10f, curPauseTime);
        });
        LeanTween.moveLocalX(descriptionLabel.gameObject, 0f, showTime).setDelay(showTime * 0.25f);
        if (!Platformer.IsOptimizationNeeded())
        {
            for (int i = 0; i < surikens.Count; i++)
            {
                LeanTween.rotateAroundLocal(surikens[i].shuriken, Vector3.forward, 360f, surikens[i].rotation).setLoopClamp();
                LeanTween.moveLocalX(surikens[i].shuriken, -surikens[i].shuriken.transform.localPosition.x, showTime + curPauseTime + hideTime);
            }
        }
        if (this.OnShow != null)
        {
            this.OnShow(this);
        }
        LeanTween.delayedCall(showTime + curPauseTime, delegate
        {
            Hide();
        });
    }

    /// <summary>
    /// Like ShowCustomMessage, but it takes literal text, every tween ignores time scale, and no
    /// OnShow event is raised.
    /// </summary>
    public void ShowCustomMessageUnscaled(string header, string message, bool isLong)
    {
        gameObject.SetActive(true);
        levelLabel.text = header;
        descriptionLabel.text = message;
        descriptionLabel.gameObject.SetActive(true);
        float curPauseTime = ((!isLong) ? pauseTime : startPauseTime);
        LeanTween.moveLocalX(back.gameObject, 0f, showTime).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(levelLabel.gameObject, 0f, showTime).setDelay(showTime * 0.2f).setOnComplete(delegate
        {
            LeanTween.moveLocalX(levelLabel.gameObject, 10f, curPauseTime).setIgnoreTimeScale(true);
        }).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(descriptionLabel.gameObject, 0f, showTime).setDelay(showTime * 0.25f).setIgnoreTimeScale(true);
        if (!Platformer.IsOptimizationNeeded())
        {
            for (int i = 0; i < surikens.Count; i++)
            {
                LeanTween.rotateAroundLocal(surikens[i].shuriken, Vector3.forward, 360f, surikens[i].rotation).setLoopClamp().setIgnoreTimeScale(true);
                LeanTween.moveLocalX(surikens[i].shuriken, -surikens[i].shuriken.transform.localPosition.x, showTime + curPauseTime + hideTime).setIgnoreTimeScale(true);
            }
        }
        LeanTween.delayedCall(showTime + curPauseTime, delegate
        {
            HideUnscaled();
        }).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Same as Hide, but every tween ignores time scale, so it still completes while the game's
    /// time scale is zero.
    /// </summary>
    private void HideUnscaled()
    {
        float x = back.scale.x * 2f;
        LeanTween.moveLocalX(back.gameObject, x, hideTime).setOnComplete(delegate
        {
            gameObject.SetActive(false);
            if (this.OnHideCompleted != null)
            {
                this.OnHideCompleted(this);
            }
        }).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(levelLabel.gameObject, x, hideTime).setIgnoreTimeScale(true);
        LeanTween.moveLocalX(descriptionLabel.gameObject, x, hideTime).setIgnoreTimeScale(true);
        if (this.OnHide != null)
        {
            this.OnHide(this);
        }
    }
}
