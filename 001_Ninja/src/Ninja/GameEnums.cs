namespace Ninja
{
    /// <summary>
    /// Left and Right are 0 and 1: the bot casts random numbers to a side and flips with (d + 1) % 2.
    /// </summary>
    public enum Direction
    {
        Left,
        Right,
        Middle
    }

    /// <summary>
    /// Sent as a number in EndGameNetMsg.
    /// </summary>
    public enum DeathType
    {
        None,
        Ninja,
        TowerFall,
        Zombie,
        NetworkStop
    }

    /// <summary>
    /// The one single-player round has several names in the code; the first one is what ToString gives
    /// (the waves data key is gameMode + netMode, e.g. "NinjaStandalone").
    /// </summary>
    public enum NetMode
    {
        Standalone,
        SinglePlayer = Standalone,
        Net
    }

    public enum GameMode
    {
        Ninja,
        Classic = Ninja,
        ArcadeMode = Ninja,
        Zombie
    }
}
