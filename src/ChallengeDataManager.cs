/*
 * Holds challenge mode's shared state in static members. It loads the round data once, tracks the
 * current run (round index, arrows, rings and rank), and keeps best records in PlayerPrefs. It
 * also builds the ten-row ranking list shown during play. InitChallengeData must run before the
 * round-data getters; ResetChallengeData starts a run with the player ranked last, and UpdateRank
 * rebuilds the list from the AI manager's rank and the AI player ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeDataManager {

  public static bool isChallengeDataLoaded = false;
  public static int curIndex = 0;
  static List<GameLevData> challengeDatas = new List<GameLevData>();

  public static int surplusArrowCount = 0;
  public static int curRings = 0;
  public static int totalArrowCounts = 0;
  public static int fullRings = 0;
  public static int fullArrowCounts = 0;

  static bool isNewRecord = false;
  public static int rank = GameConfig.defaultRank;
  public static int lastRank = GameConfig.defaultRank;
  public static List<CurRoundRankRst> curRankList = new List<CurRoundRankRst>();
  public static List<ChallengeRankData> challengeRankList = new List<ChallengeRankData>();

  public static List<GooglePlayScoreInfo> googleChallengeRankList = new List<GooglePlayScoreInfo>();
  public static int googleRank = -1;

  public static void InitChallengeData() {

    if (!isChallengeDataLoaded) {
      challengeDatas = JsonUtil.parseChallengeDatas("Conf/ChallengeData", "challengeDatas");
      ReadLocalChallengeRecord();

      // fullRings is recomputed on every pass from the running arrow total at ten rings per arrow;
      // for example, rounds of 3 and 5 arrows leave 8 arrows and 80 rings.
      for (int i = 0; i < challengeDatas.Count; i++) {
        fullArrowCounts = fullArrowCounts + challengeDatas[i].arrowCount;
        fullRings = fullArrowCounts * 10;
      }

      isChallengeDataLoaded = true;
    }
  }

  static int historyRingsRecord;
  static int historyOldRingsRecord;
  static int historyRoundRecord;
  static int historyRankRecord;
  static void ReadLocalChallengeRecord() {
    historyRingsRecord = PlayerPrefs.GetInt("ChallengeBestRings", 0);

    historyOldRingsRecord = PlayerPrefs.GetInt("ChallengeOldBestRings", 0);

    historyRoundRecord = PlayerPrefs.GetInt("ChallengeBestRound", 0);

    historyRankRecord = PlayerPrefs.GetInt("ChallengeBestRank", 0);

    // -1 means no leaderboard rank is stored, and CheckRewardGold treats any negative value as
    // none.
    googleHistRank = PlayerPrefs.GetInt("googleHistRank", -1);
  }

  public static int googleHistRank = -1;
  public static void SaveGoogleHistRank(int rank) {
    googleHistRank = rank;
    PlayerPrefs.SetInt("googleHistRank", googleHistRank);
    PlayerPrefs.Save();
  }

  public static int GetGoogleHistRank() {
    return googleHistRank;
  }

  public static int GetChallengeBestRings() {
    return historyRingsRecord;
  }

  public static void SaveGoogleOldRecord(int rings) {
    historyOldRingsRecord = rings;
    PlayerPrefs.SetInt("ChallengeOldBestRings", historyOldRingsRecord);
    PlayerPrefs.Save();
  }

  public static int GetChallengeOldRecord() {
    return historyOldRingsRecord;
  }

  public static void SaveChallengeBestRings(int rings) {
    historyRingsRecord = rings;
    PlayerPrefs.SetInt("ChallengeBestRings", historyRingsRecord);
    PlayerPrefs.Save();
  }

  public static int GetChallengeBestRank() {
    return historyRankRecord;
  }

  public static void SaveChallengeBestRank(int rank) {
    historyRankRecord = rank;
    PlayerPrefs.SetInt("ChallengeBestRank", historyRankRecord);
    PlayerPrefs.Save();
  }

  public static int GetChallengeBestRound() {
    return historyRoundRecord;
  }

  public static void SaveChallengeBestRound(int round) {
    // Stores the number of rounds reached, which is one more than the zero-based index passed in.
    historyRoundRecord = round + 1;
    PlayerPrefs.SetInt("ChallengeBestRound", historyRoundRecord);
    PlayerPrefs.Save();
  }

  public static GameLevData GetCurRoundData() {
    return challengeDatas[curIndex];
  }

  public static int GetRoundDataCount() {
    return challengeDatas.Count;
  }

  public static void ResetChallengeData() {
    totalArrowCounts = 0;
    curIndex = 0;
    surplusArrowCount = GameConfig.challengeArrowCount;
    curRings = 0;
    // The player starts last, one place behind all the AI players.
    rank = AIChallegeDataManager.playerCount + 1;
    lastRank = rank;

    curRankList.Clear();
    // Rows 0 to 2 hold ranks 1 to 3, rows 3 to 8 hold the six ranks just above the player, and row
    // 9 holds the player. For example, playerCount 20 gives rank 21 and the rows 1, 2, 3, 15 to 20
    // and 21, each with an id of one less than its rank.
    for (int i = 0; i < 10; i++) {
      CurRoundRankRst rankItem = new CurRoundRankRst();
      rankItem.isUpdate = false;
      if (i < 3) {
        rankItem.id = i;
        rankItem.rank = i + 1;
        curRankList.Add(rankItem);
      } else if (i == 9) {
        rankItem.id = rank - 1;
        rankItem.rank = rank;
        curRankList.Add(rankItem);
      } else {
        rankItem.id = rank - (9 - i) - 1;
        rankItem.rank = rank - (9 - i);
        curRankList.Add(rankItem);
      }
    }

  }

  public static int BalanceReward() {
    // For example, 40 rings at a difficulty of 1.5 give 40 × 1.5 / 2 = 30.
    return (int)Mathf.Round(curRings * challengeDatas[curIndex].degreeOfDifficulty / 2f);
  }

  public static bool IsBreakRecord() {
    return isNewRecord;
  }

  public static void CheckBreakRecord() {
    int historyBestRound = GetChallengeBestRound();
    isNewRecord = false;
    // Compares in counts of rounds reached; for example, a stored best of 3 and a curIndex of 3
    // give 3 > 2, so 4 is saved.
    if (curIndex > historyBestRound - 1) {
      isNewRecord = true;
      SaveChallengeBestRound(curIndex);
    }

    int historyRingsRecord = GetChallengeBestRings();
    if (curRings > historyRingsRecord) {
      isNewRecord = true;
      SaveChallengeBestRings(curRings);
    }
  }

  public static void UpdateRank(int rings, AIManager aiManager) {
    curRankList.Clear();
    // The rank is computed from RingsManager.totalScore by the AI manager.
    rank = aiManager.CalRank(RingsManager.totalScore);
    int minRank;
    int top;

    bool isFirstSeven = false;

    // Ranks 1 to 7 show ranks 1 to 10 with the player inserted. Deeper ranks show the top three
    // and then six rows ending two places below the player, capped at last place; for example,
    // rank 15 of 21 shows 1 to 3 and 11 to 17.
    if(rank <= 7) {
      minRank = 1;
      top = 10;
      isFirstSeven = true;
    } else {
      top = rank + 2;
      if(top > AIChallegeDataManager.playerCount + 1)
        top = AIChallegeDataManager.playerCount + 1;

      minRank = top - 6;
    }

    if(isFirstSeven)
      UpdateRankListWhenFirstSeven();
    else
      UpdateRankListWhenMiddle(minRank);

    // Nine rows means the player's rank lay outside the ranks scanned; for example, playerCount 20
    // and rank 21 scan ranks 15 to 20, so the player is appended as the tenth row.
    if (curRankList.Count == 9) {
      CurRoundRankRst rankItem = new CurRoundRankRst();
      rankItem.id = AIChallegeDataManager.playerCount;
      rankItem.rank = rank;
      rankItem.isUpdate = false;
      curRankList.Add(rankItem);
    }
    
    return;
  }

  private static void UpdateRankListWhenFirstSeven() {
    for (int i = 0; i < 9; i++) {
      int ii = i + 1;
      if (ii == rank) {
        CurRoundRankRst rankItem = new CurRoundRankRst();
        rankItem.id = AIChallegeDataManager.playerCount;
        rankItem.rank = rank;
        rankItem.isUpdate = false;
        curRankList.Add(rankItem);
      }

      int tmpInd = ii;
      // AI rows at or below the player's rank are shown one place lower to make room for the
      // player's row.
      if (ii >= rank)
        ii++;

      int id = AIChallegeDataManager.GetIdByRank(tmpInd);
      CurRoundRankRst rankItemNext = new CurRoundRankRst();
      rankItemNext.id = id;
      rankItemNext.rank = ii;
      rankItemNext.isUpdate = false;
      curRankList.Add(rankItemNext);
    }
  }

  private static void UpdateRankListWhenMiddle(int minRank) {
    for (int i = 0; i < 9; i++) {
      int ii = i + 1;

      if (ii <= 3) {
        //top three always in the list
        int id = AIChallegeDataManager.GetIdByRank(ii);
        CurRoundRankRst rankItem = new CurRoundRankRst();
        rankItem.id = id;
        rankItem.rank = ii;
        rankItem.isUpdate = false;
        curRankList.Add(rankItem);
      } else {
        // Rows 3 to 8 scan the consecutive ranks from minRank upward.
        ii = minRank + (i - 3);
        if (ii == rank) {
          CurRoundRankRst rankItem = new CurRoundRankRst();
          rankItem.id = AIChallegeDataManager.playerCount;
          rankItem.rank = rank;
          rankItem.isUpdate = false;
          curRankList.Add(rankItem);
        }
        int tmpInd = ii;
        if (ii >= rank)
          ii++;

        int id = AIChallegeDataManager.GetIdByRank(tmpInd);
        CurRoundRankRst rankItemNext = new CurRoundRankRst();
        rankItemNext.id = id;
        rankItemNext.rank = ii;
        rankItemNext.isUpdate = false;
        curRankList.Add(rankItemNext);
      }
    }
  }

  public static void TestLoadLB() {
    // Parses a fixed JSON literal into googleChallengeRankList, replacing its contents.
    string str="{\"data\":[{\"headUri\":\"content://com.google.android.gms.games.background/images/69d0b273/164\",\"score\":11,\"user\":{\"id\":\"g00000000000000000001\",\"name\":\"SampleArcher001\"},\"rank\":1}]}";
    SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(str);
    SimpleJSON.JSONNode data = json["data"];
    googleChallengeRankList.Clear();
    for (int i = 0; i < data.Count; i++) {
      GooglePlayScoreInfo playScore = new GooglePlayScoreInfo();
      playScore.id = data[i]["user"]["id"];
      playScore.name = data[i]["user"]["name"];
      playScore.headUri = data[i]["headUri"];
      playScore.score = data[i]["score"].AsInt;
      playScore.rank = data[i]["rank"].AsInt;
      googleChallengeRankList.Add(playScore);
    }
  }

  public static int CheckRewardGold(int newRank) {
    int addGold = 0;

    if (newRank > 0) {
      int bestRings = GetChallengeBestRings();
      // Pays out only when the new leaderboard rank is better than the stored one, or when none is
      // stored.
      if ((newRank < googleHistRank) || (googleHistRank < 0)) {
        int curLev = GetPlayerLev(bestRings);
        int paidLev = GetPlayerLev(GetChallengeOldRecord());
        if (curLev > paidLev) {
          for (int i = paidLev; i < curLev; i++) {
            addGold = addGold + GameConfig.challegeLevReward[i];
          }
        }
        // Recording the best rings as already paid stops the same levels from being rewarded
        // twice.
        SaveGoogleOldRecord(bestRings);
      }
    }

    return addGold;
  }

  public static int GetPlayerLev(int ring) {
    // Returns one plus the index of the first threshold above ring, or the table length if none is
    // above it; for example, with thresholds 100, 200 and 300, 150 gives 2 and 300 gives 3.
    for (int i = 0; i < GameConfig.challegeLevValue.Length; i++) {
      if (ring < GameConfig.challegeLevValue[i]) {
        return i + 1;
      }
    }
    return GameConfig.challegeLevValue.Length;
  }
}
