/// <summary>
/// Lets a tutorial replace the wave the waves controller hands out.
/// </summary>
public interface IWaveModifier
{
    WavesSettingsModel.WaveInfo Modify(WavesSettingsModel.WaveInfo wave);
}
