/// <summary>
/// Holds hero speed multipliers; Reset restores both to a fresh instance's defaults.
/// </summary>
public class HeroModifiers
{
    public float ShellSpeedCoeff = 1;
    public float SkinSpeedCoeff = 1;

    public void Reset()
    {
        ShellSpeedCoeff = new HeroModifiers().ShellSpeedCoeff;
        SkinSpeedCoeff = new HeroModifiers().SkinSpeedCoeff;
    }
}
