/*
 * Tracks wave progress for one game. The constructor loads wave settings keyed by game mode and
 * net mode, starts at wave 1 and copies that wave's enemy-effect probabilities. OnEnemyDied counts
 * deaths toward the wave size and calls NextWave, which notifies the game before and after
 * reinitialising the new wave. GetCurWaveInfo reads the current wave and runs it through an
 * optional IWaveModifier.
 */
using System.Collections.Generic;

public class WavesController  {
    protected int counter;
    protected int currentWave = 1;

    protected WavesSettingsModel settings;
    protected Dictionary<EnemyComponents, float> effectsProbs = null;

    Ninja.Game gameController;
    bool isBeginTutorialActive;
    private IWaveModifier waveModifier;


    public WavesController(Ninja.Game gameController)
    {
        this.gameController = gameController;
        isBeginTutorialActive = TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame);

        // The key joins the mode names straight after "Settings.WavesSettings." with no separator.
        settings = CurrentGameState.Instance.GetModel<WavesSettingsModel>("Settings.WavesSettings." + gameController.gameMode.ToString() + gameController.netMode.ToString());
        currentWave = 1;
        counter = 0;

        ClassicGameInit();

        // During the before-first-game tutorial the probabilities are emptied and OnEnemyDied
        // returns at once, so kills never advance waves.
        if (isBeginTutorialActive)
        {
            effectsProbs.Clear();
        }
    }

    public int CurrentWave
    {
        get
        {
            return currentWave;
        }
    }

    public WavesSettingsModel Settings
    {
        get
        {
            return settings;
        }
    }

    public T GetCurWaveInfo<T>() where T : WavesSettingsModel.WaveInfo
    {
        // Waves are numbered from 1 but stored from 0, so wave 1 reads index 0. The as cast yields
        // null if the stored info is not a T.
        var waveInfo = Settings.GetWaveInfo(CurrentWave - 1) as T;
        if (waveModifier != null)
        {
            return waveModifier.Modify(waveInfo) as T;
        }
        return waveInfo;
    }

    public Dictionary<EnemyComponents, float> EffectsProbs
    {
        get
        {
            return effectsProbs;
        }
    }

    public IWaveModifier WaveModifier
    {
        get
        {
            return waveModifier;
        }
        set
        {
            waveModifier = value;
        }
    }

    public void ClassicGameInit()
    {
        effectsProbs = new Dictionary<EnemyComponents, float>();

        ClassicGameNextWaveInit();
    }

    public void OnEnemyDied(Enemy enemy)
    {
        if (isBeginTutorialActive)
        {
            return;
        }

        // On boss waves only BossEnemy deaths count, otherwise every death does. With CurWaveSize
        // 10, the tenth counted death calls NextWave.
        if (GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().IsBossLevel())
        {
            if (enemy is BossEnemy)
            {
                counter++;
            }
        } else
        {
            counter++;
        }

        if (counter >= GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().CurWaveSize)
        {
            NextWave();
        }
    }

    public void OnHeroDiedZombieMode()
    {
        NextWave();
    }

    void NextWave()
    {
        counter = 0;

        currentWave++;

        if (gameController.AbsoluteBotPlaying)
        {
            // A bot-played game skips boss waves. Moving from wave 3 when waves 4 and 5 are bosses
            // ends at wave 6.
            while (GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().IsBossLevel())
            {
                currentWave++;
            }
        }

        // Listeners get the new number before the wave's probabilities are copied, and again
        // after.
        gameController.OnWaveWillChange(currentWave);


        ClassicGameNextWaveInit();

        gameController.OnWaveChanged(currentWave);
    }

    void ClassicGameNextWaveInit()
    {
        var wave = GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();

        wave.ResetWaveSize();

        // Keys are copied into a list before looping. Entries are overwritten or added, but keys
        // from earlier waves that this wave lacks keep their old values.
        var effectKeys = new List<EnemyComponents>(wave.EffectsProbs.Keys);
        for(var i = 0; i < effectKeys.Count; i++)
        {
            effectsProbs[effectKeys[i]] = wave.EffectsProbs[effectKeys[i]];
        }
    }

    /// <summary>
    /// Replaces settings with a clone, collects the indexes of boss waves and does as many random
    /// pair swaps as there are boss waves. Swaps stay among boss waves, so other waves keep their
    /// places.
    /// </summary>
    private void ShuffleBosses()
    {
        settings = (WavesSettingsModel)settings.Clone();
        var waveIndexes = new List<int>();
        for(int i = 0; i < settings.WaveInfoes.Count; i++)
        {
            var w = (WavesSettingsModel.WaveNinjaInfo)settings.WaveInfoes[i];
            if(w.IsBossLevel())
            {
                waveIndexes.Add(i);
            }
        }

        for(int i = 0; i < waveIndexes.Count; i++)
        {
            var i1 = Randomizer.GetRandomElement(waveIndexes);
            var i2 = Randomizer.GetRandomElement(waveIndexes);
            if (i1 != i2)
            {
                var temp = settings.WaveInfoes[i1];
                settings.WaveInfoes[i1] = settings.WaveInfoes[i2];
                settings.WaveInfoes[i2] = temp;
            }
        }
    }
}
