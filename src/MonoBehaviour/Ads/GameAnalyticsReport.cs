/*
 * Writes analytics events to the Unity log as "[Analytics] name arg arg ...". Each public method
 * passes a fixed event name and its arguments to report. Arena-related events include the last
 * name given to SetCurrArena, which is empty until SetCurrArena is first called.
 */
using UnityEngine;

//! Analytics events. The analytics service is outside the game: each event is only logged, nothing is sent.
public class GameAnalyticsReport : Singleton<GameAnalyticsReport>
{
    protected string CurrArena = string.Empty;

    protected void report(string name, params object[] args)
    {
        // With no arguments only the prefix and name are logged. Otherwise each argument is joined
        // with single spaces, for example report("HeroBuy", 3, "Knight") logs "[Analytics] HeroBuy
        // 3 Knight".
        Debug.Log("[Analytics] " + name + (0 < args.Length ? " " + string.Join(" ", args) : string.Empty));
    }

    public void SetCurrArena(string arenaName) { CurrArena = arenaName; report("SetCurrArena", arenaName); }
    public void doGameStart_Report(int begunPlayCount, int totalBegunPlayCount) { report("GameStart", CurrArena, begunPlayCount, totalBegunPlayCount); }
    public void doGameOver_Report(bool isFailed, int playerLevel, int killNums, int stars) { report("GameOver", CurrArena, isFailed, playerLevel, killNums, stars); }
    public void doReport_ForceExit() { report("ForceExit", CurrArena); }
    public void doGameReport_Exit() { report("Exit"); }
    public void doReport_HeroPlayGame(int heroID) { report("HeroPlayGame", heroID); }
    public void doReport_HeroBuy(int heroID, string heroName) { report("HeroBuy", heroID, heroName); }
    public void doReport_HeroUsed(int heroID, string heroName) { report("HeroUsed", heroID, heroName); }
    public void doReport_ADSBuyGems(int gems, bool isOK) { report("ADSBuyGems", gems, isOK); }
    public void doReport_ADSDoubleGems(int gems, bool isOK) { report("ADSDoubleGems", gems, isOK); }
    public void doReport_OpenURL() { report("OpenURL"); }
    public void doReport_MoreGames() { report("MoreGames"); }
    public void doReport_NewRecord() { report("NewRecord", CurrArena); }
    public void doReport_MapHome() { report("MapHome", CurrArena); }
    //! kind: 0 free, 1 ads, 2 gems; phase: 0 clicked, 1 done.
    public void doReport_MapReplay(int kind, int phase) { report("MapReplay", CurrArena, kind, phase); }
    public void doReport_ReasearchTree(string researchName) { report("ReasearchTree", researchName); }
}
