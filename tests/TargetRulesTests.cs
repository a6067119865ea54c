using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>GameLevTargetManager judged through the calls ShootManager and the hit handlers make.</summary>
public class TargetRulesTests : GameTest
{
    /// <summary>One arrow as the hit handlers report it: 1..10 rings, 11 a bull's-eye (10 rings and
    /// the bull's-eye hit), 0 a miss.</summary>
    static void Shoot(int shot)
    {
        if (shot == 0) { GameLevTargetManager.CheckChangeTargetRecOutObj(); return; }
        int rings = Math.Min(shot, 10);
        if (GameDataManager.gameMode == GameMode.train) GameLevTargetManager.AddAwardWhenHitBridle(rings);
        GameLevTargetManager.CheckChangeTargetRecWithRing(rings);
        if (shot == 11) GameLevTargetManager.CheckChangeTargetRecHitSomeThing();
    }

    /// <summary>Shoots as ShootManager does: after each arrow but the last the level may end early
    /// (failure judged first); then PassTargetModeFinish judges it and balances the award.
    /// "pass"/"fail", with "@n" when it ended early after arrow n.</summary>
    static string Play(int arrows, string shots)
    {
        int[] list = shots.Split(',').Select(int.Parse).ToArray();
        string early = "";
        for (int n = 1; n <= list.Length; n++)
        {
            Shoot(list[n - 1]);
            if (n < arrows && (GameLevTargetManager.CheckGameFailedAdvance() || GameLevTargetManager.CheckGameSuccessAdvance()))
            {
                early = "@" + n;
                Assert.Equal(list.Length, n);
            }
        }
        bool passed = GameLevTargetManager.IsPassThisLev();
        GameLevTargetManager.BalanceAwardWhenFinish(passed);
        return (passed ? "pass" : "fail") + early;
    }

    [Theory]
    [InlineData(0, "10,10", "pass@2", 50)]            // type 0: score 20 of 3 arrows, reached early
    [InlineData(1, "8,7,9", "pass@3", 50)]            // type 2: two arrows of 8 or more; a 7 does not count
    [InlineData(2, "10,11", "pass@2", 60)]            // type 3: a bull's-eye; a plain 10 is none
    [InlineData(3, "0", "fail@1", 0)]                 // types 0 + 1: score 35 and under one miss; a miss fails at once
    [InlineData(3, "10,10,10,10,10", "pass", 75)]     // ...but a miss limit is met only at the end: no early pass
    [InlineData(4, "10,10,5", "pass", 75)]            // type 4: exactly 25
    [InlineData(4, "10,10,6", "fail", 0)]             // 26 overshoots
    [InlineData(16, "10,10,10,6", "fail@4", 0)]       // exactly 35 of 5 arrows: past it fails early
    [InlineData(5, "7,8,7", "pass@3", 100)]           // type 5: two arrows at ring 7; an 8 does not count
    [InlineData(8, "11,11,0,0,0,0", "pass", 125)]     // not judged early; the optional score 40 is not needed
    public void MissionTargets_JudgedByType(int mission, string shots, string outcome, int award)
    {
        PlayerPrefsX.SetIntList("MissionPool", new List<int> { mission });   // the saved pool the game reads back
        MissionDataManager.InitMissionData();
        GameDataManager.gameMode = GameMode.mission;
        MissionDataManager.curIndex = 0;
        GameLevTargetManager.ResetTargetData();

        Assert.Equal(outcome, Play(MissionDataManager.GetCurMissionLevData().arrowCount, shots));
        Assert.Equal(award, GameLevTargetManager.award);   // 50 x difficulty on a pass
    }

    /// <summary>Training level 5: score 40 (necessary), three arrows of 8 or more, one at ring 9;
    /// 7 arrows, difficulty 1.4. A star a target met; the award is (bonus above 6 + 10 a star) x difficulty.</summary>
    [Theory]
    [InlineData("10,9,8,8,5,0,0", "pass", 3, 57)]      // (11 + 30) x 1.4
    [InlineData("10,10,10,5,5,0,0", "pass", 2, 44)]    // (12 + 20) x 1.4 = 44.8
    [InlineData("10,10,10,0,0,0,0", "fail", 1, 0)]     // score 30: failed, nothing paid though a target was met
    public void TrainingTargets_StarsAndAward(string shots, string outcome, int stars, int award)
    {
        GameDataManager.LoadTrainData();
        GameDataManager.gameMode = GameMode.train;
        GameDataManager.curTrainLevel = 5;
        GameLevTargetManager.ResetTargetData();

        Assert.Equal(outcome, Play(7, shots));
        Assert.Equal(stars, GameLevTargetManager.GetFinishStar());
        Assert.Equal(award, GameLevTargetManager.award);
    }
}
