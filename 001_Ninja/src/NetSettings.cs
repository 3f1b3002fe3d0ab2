/*
 * Holds network and league settings: sub-league count, a starting Elo of 1500 with a step of 100,
 * weekly PvP reward reset data, and the list of leagues.
 */
using System;
using System.Collections.Generic;

public class NetSettings
{
    public int SubLeagueCount = 3;
    public int StartElo = 1500;
    public int EloStep = 100;
    public DateTime WeeklyPvPRewardResetDayOfTime;
    public int HoursInc;
    public List<DateTime> PreviousResets;
    public int LeaguePlayers;
    public List<NetSettingsModel.League> Leagues;
}
