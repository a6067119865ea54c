using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static state of the challenge's virtual archers: the opponents, their order by rings and the
/// flags that tell the loading screen, the rank rows and the end of the game where they are.
/// </summary>
public class AIChallegeDataManager {

  // The AI ids are 0 to playerCount - 1; the player is the entry whose id is playerCount.
  public static int playerCount = 99;

  public static bool isChallengeAIReady = false;
  public static bool isRoundArrowCompelete = false;
  public static bool isGameOver = false;

  static List<AIPlayer> aiPlayers = new List<AIPlayer>();

  // An opponent matched to a level 1 player aims at this ring, and each level above adds
  // strengthPerLev; the field is spread strengthSpread below and above that.
  static float levOneStrength = 6f;
  static float strengthPerLev = 0.75f;
  static float strengthSpread = 2f;

  /// <summary>
  /// Clears the flags of the last challenge, so the loading screen builds the opponents again.
  /// </summary>
  public static void InitAiData() {
    isChallengeAIReady = false;
    isRoundArrowCompelete = false;
    isGameOver = false;
  }

  /// <summary>
  /// Makes the playerCount opponents around the player's level: their strengths are spread evenly
  /// from strengthSpread below to strengthSpread above the player's, so about half are stronger.
  /// With bestRings 150 (level 2) they aim from ring 4.75 to ring 8.75.
  /// </summary>
  public static void GeneralAiPlayerByLev(int bestRings) {
    int playerLev = ChallengeDataManager.GetPlayerLev(bestRings);
    float strength = levOneStrength + (playerLev - 1) * strengthPerLev;

    aiPlayers.Clear();
    for (int i = 0; i < playerCount; i++) {
      float offset = -strengthSpread + 2 * strengthSpread * i / (playerCount - 1);
      aiPlayers.Add(new AIPlayer(i, strength + offset));
    }
  }

  public static int GetAiPlayerCount() {
    return aiPlayers.Count;
  }

  public static AIPlayer GetAiPlayerData(int id) {
    return aiPlayers[id];
  }

  /// <summary>
  /// The id of the opponent at the one-based place among the opponents, most rings first; equal
  /// rings keep the lower id ahead, so a fresh field reads 0, 1, 2, ... as ResetChallengeData lists
  /// it.
  /// </summary>
  public static int GetIdByRank(int rank) {
    List<AIPlayer> sorted = new List<AIPlayer>(aiPlayers);
    sorted.Sort(CompareByRings);
    return sorted[rank - 1].id;
  }

  static int CompareByRings(AIPlayer a, AIPlayer b) {
    if (a.aiChallengeData.totalRings != b.aiChallengeData.totalRings)
      return b.aiChallengeData.totalRings - a.aiChallengeData.totalRings;
    return a.id - b.id;
  }
}

/// <summary>
/// One virtual archer of the challenge.
/// </summary>
public class AIPlayer {
  public int id;
  // The ring its arrows land around.
  public float strength;
  public AIChallengeData aiChallengeData = new AIChallengeData();

  public AIPlayer(int id, float strength) {
    this.id = id;
    this.strength = strength;
  }

  /// <summary>
  /// Readies the opponent for a new challenge: a full quiver and no arrow shot yet.
  /// </summary>
  public void InitLevData() {
    aiChallengeData.arrowCount = GameConfig.challengeArrowCount;
    aiChallengeData.shotCount = 0;
    aiChallengeData.totalRings = 0;
    aiChallengeData.curArrowRing = -1;
    aiChallengeData.isFinish = false;
  }
}

/// <summary>
/// The running challenge of one virtual archer.
/// </summary>
public class AIChallengeData {
  public int arrowCount = 0;      // arrows left
  public int shotCount = 0;       // arrows shot in this challenge
  public int totalRings = 0;
  public int curArrowRing = -1;   // ring of its last arrow; -1 before the first
  public bool isFinish = false;
}
