/*
 * Challenge mode is played here in two ways: one full game through the UI, and the opponents'
 * AIManager driven directly. J10 plays three rounds against 99 opponents and checks the arrow
 * counts, the rank rows, the waiting panel, the final board and the saved bests. NewField prepares
 * a field of opponents as the loading screen does, with no scene, and the three unit tests use it
 * to call BeginAiPlayRound, CalRank and ContinueAiPlay themselves. Each opponent is read through
 * Ai(id), and the player's own rank row carries the id AIChallegeDataManager.playerCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeGameTests : ShootSceneTest
{
    static AIPlayer Ai(int id) => AIChallegeDataManager.GetAiPlayerData(id);

    /// <summary>
    /// Waits up to 900 frames for the next-round panel and presses its button. It then waits for a
    /// new ShootManager rather than for the status alone, because the old shooter could already
    /// read drawArrow; a new instance shows the scene was rebuilt.
    /// </summary>
    void NextRound()
    {
        Assert.True(Host.RunUntil(() => palNextRound.activeSelf, 900));
        ShootManager old = shooter;
        ui.ClickBtnResumeEnd();                          // the next-round panel's button: the scene again
        Assert.True(Host.RunUntil(() => shooter != old && Status == ShootStatus.drawArrow, 10));
    }

    [Fact]
    public void J10_ChallengeGame()
    {
        StartLevel(GameMode.challenge, () =>
        {
            GameConfig.challengeArrowCount = 2;           // a short challenge: everyone starts with two arrows
            Assert.True(GameDataManager.ChangeTicket(-1)); // as the ranking screen's Play does
            ChallengeDataManager.ResetChallengeData();
            AIChallegeDataManager.InitAiData();
        });
        Assert.Equal(99, AIChallegeDataManager.GetAiPlayerCount());
        Assert.Equal(ShootStatus.showTarget, Status);
        ui.BeginGame();

        Shoot(0, 0);                                     // a bullseye gives two arrows
        // Two arrows at the start, one shot and two back: 2 - 1 + 2 = 3. The nine below gives 3 -
        // 1 + 1 = 3, and the next bullseye gives 3 - 1 + 2 = 4.
        Assert.Equal("3", Text(gameUiShow, "txtArrowCount"));
        Shoot(0.06f, 0);                                 // a nine gives one
        Assert.Equal("3", Text(gameUiShow, "txtArrowCount"));
        Shoot(0, 0);
        Assert.Equal("4", Text(gameUiShow, "txtArrowCount"));
        // The opponents shot one arrow with each of the player's; the rank rows show their totals.
        for (int id = 0; id < 99; id++) Assert.True(Ai(id).aiChallengeData.isFinish || Ai(id).aiChallengeData.shotCount == 3);
        // Ten rank rows are shown; the row at index i fills the panel palPlayerResult(i+1).
        Assert.Equal(10, ChallengeDataManager.curRankList.Count);
        foreach (CurRoundRankRst row in ChallengeDataManager.curRankList)
            if (row.id != AIChallegeDataManager.playerCount)
                Assert.Equal(Ai(row.id).aiChallengeData.totalRings.ToString(),
                    Text(palCurRank, "palPlayerResult" + (ChallengeDataManager.curRankList.IndexOf(row) + 1) + "/btmArrowRslt/txtArrowRslt"));

        Assert.True(Host.RunUntil(() => palNextRound.activeSelf, 900));
        Assert.Equal("Go to Round 2", Text(palNextRound, "txtPrompt"));
        NextRound();                                     // rings and arrows carried over
        // 10 + 9 + 10 from round one.
        Assert.Equal(29, RingsManager.totalScore);
        Assert.Equal("4", Text(gameUiShow, "txtArrowCount"));
        // Shots at this offset add no rings and give no arrow back: the total stays 29, and the
        // four arrows fall to one.
        for (int i = 0; i < 3; i++) Shoot(0, 0.6f);
        NextRound();
        Shoot(0, 0.6f);                                  // the last arrow: the end waits for the opponents

        Assert.True(Host.RunUntil(() => Status == ShootStatus.waitAiGame, 900));
        Button btnFinish = palWaiting.transform.Find("btnFinishGame").GetComponent<Button>();
        // While the opponents play on, the waiting panel shows with its finish button disabled;
        // the button is enabled only once the game is over.
        Assert.True(palWaiting.activeSelf && !btnFinish.interactable);
        Assert.True(Host.RunUntil(() => Status == ShootStatus.Sucess, 900));
        Assert.True(AIChallegeDataManager.isGameOver && btnFinish.interactable);
        int rank = 1;
        // Only opponents with strictly more than 29 rings place ahead of the player, so ties do
        // not push the player down.
        for (int id = 0; id < 99; id++) if (Ai(id).aiChallengeData.totalRings > 29) rank++;
        Assert.Equal(rank, ChallengeDataManager.rank);
        int self = ChallengeDataManager.curRankList.FindIndex(r => r.id == AIChallegeDataManager.playerCount);
        Assert.Equal(rank, ChallengeDataManager.curRankList[self].rank);
        Assert.True(palCurRank.transform.Find("palPlayerResult" + (self + 1) + "/imgPlayerFlag").gameObject.activeSelf);

        ui.ClickBtnWaitForAi();
        Host.Frames(60);
        GameObject board = palTargetInFinish.gameObject;
        Assert.Equal("29", Text(board, "txtRingsData"));
        Assert.Equal("20", Text(board, "txtAwardData"));         // round 3's difficulty 1.4: 29 * 1.4 / 2
        Assert.Equal(20, GameDataManager.gold);
        Assert.Equal("3", Text(board, "txtRoundData"));
        // Arrows shot: 3 + 3 + 1.
        Assert.Equal("7", Text(board, "txtArrowCount"));
        Assert.Equal(rank.ToString(), Text(board, "txtRankData"));
        Assert.True(board.transform.Find("imgNewRecord").gameObject.activeSelf);
        Assert.Equal(29, ChallengeDataManager.GetChallengeBestRings());
        Assert.Equal(3, ChallengeDataManager.GetChallengeBestRound());
        // Better than the starting rank 100: the rise is shown and the rank kept as the best.
        Assert.True(board.transform.Find("palRank").gameObject.activeSelf);
        // The rise is measured from the starting rank 100.
        Assert.Equal("+" + (100 - rank), Text(board, "palRank/txtRiseData"));
        Assert.Equal(rank, ChallengeDataManager.GetChallengeBestRank());
        Assert.Equal(0f, palFinish.transform.localPosition.y, 2);
    }

    /// <summary>A fresh field of opponents as the loading screen readies it, and their AiController.</summary>
    static AIManager NewField()
    {
        ChallengeDataManager.InitChallengeData();
        AIChallegeDataManager.GeneralAiPlayerByLev(0);
        for (int i = 0; i < AIChallegeDataManager.GetAiPlayerCount(); i++) Ai(i).InitLevData();
        // The AIManager lives on a bare GameObject, and the tests call its methods themselves.
        return new GameObject("AiController").AddComponent<AIManager>();
    }

    [Fact]
    public void GetIdByRank_OrdersByRings_AsCalRankPlacesAPlayer()
    {
        AIManager ai = NewField();
        // Three rounds spread the opponents' totals before the ranks are read.
        for (int i = 0; i < 3; i++) ai.BeginAiPlayRound();
        var seen = new HashSet<int>();
        int previous = int.MaxValue;
        for (int rank = 1; rank <= 99; rank++)
        {
            int id = AIChallegeDataManager.GetIdByRank(rank);
            Assert.True(seen.Add(id));
            int rings = Ai(id).aiChallengeData.totalRings;
            // Ranks 1 to 99 give each opponent once, with totals that never rise.
            Assert.True(rings <= previous);
            // The first opponent at these rings holds the place a player with as many rings is given.
            if (rings < previous) Assert.Equal(rank, ai.CalRank(rings));
            previous = rings;
        }
        // One ring above the leader gives first place, and -1, below every opponent, gives 100,
        // after all 99.
        Assert.Equal(1, ai.CalRank(Ai(AIChallegeDataManager.GetIdByRank(1)).aiChallengeData.totalRings + 1));
        Assert.Equal(100, ai.CalRank(-1));
    }

    [Fact]
    public void AnOpponent_Finishes_OutOfArrows_OrWithEveryRoundsArrowShot()
    {
        AIManager ai = NewField();
        AIChallengeData weak = Ai(0).aiChallengeData, sure = Ai(1).aiChallengeData;
        Ai(0).strength = -10;                            // every arrow a 0: none comes back
        Ai(1).strength = 20;                             // every arrow a 10: each comes back
        // Each BeginAiPlayRound costs the weak opponent one arrow and returns none, so it is still
        // playing before each of these calls and finished after the last one.
        for (int i = 0; i < GameConfig.challengeArrowCount; i++)
        {
            Assert.False(weak.isFinish);
            ai.BeginAiPlayRound();
        }
        Assert.True(weak.isFinish);
        Assert.Equal(0, weak.arrowCount);
        // The sure opponent never runs out, so it finishes only once it has shot fullArrowCounts
        // arrows; at most 100 rounds are played.
        for (int i = 0; i < 100 && !sure.isFinish; i++) ai.BeginAiPlayRound();
        Assert.Equal(ChallengeDataManager.fullArrowCounts, sure.shotCount);
        Assert.Equal(ChallengeDataManager.fullArrowCounts * 10, sure.totalRings);
        Assert.Equal(GameConfig.challengeArrowCount, weak.shotCount);   // a finished opponent shoots no more
    }

    [Fact]
    public void ContinueAiPlay_PlaysTheFieldOut_ThenTheGameIsOver()
    {
        AIManager ai = NewField();
        ai.BeginAiPlayRound();
        Assert.True(AIChallegeDataManager.isRoundArrowCompelete);
        // Right after ContinueAiPlay the game is not yet over; the rest of the field plays out
        // over the following frames, here within 100.
        ai.ContinueAiPlay();
        Assert.False(AIChallegeDataManager.isGameOver);
        Assert.True(Host.RunUntil(() => AIChallegeDataManager.isGameOver, 100));
        for (int id = 0; id < 99; id++) Assert.True(Ai(id).aiChallengeData.isFinish);
    }
}
