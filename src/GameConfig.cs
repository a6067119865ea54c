using UnityEngine;

/// <summary>
/// The game's tuning values. Only isUseSDK changes at run time: LoadingManager.InitSDK sets it.
/// </summary>
public class GameConfig {

    public static bool isUseSDK = false;                            //services through the Android helper; true only on Android

    public static float maxAimTime = 10f;                           //seconds of aiming before the arrow is released by itself
    public static float waitingTimeForSDK = 10f;                    //seconds an SDK request may wait for its answer
    /// <summary>
    /// 300 seconds is five minutes.
    /// </summary>
    public static float advCdTimeForGold = 300f;                    //seconds between two reward videos for gold
    public static int goldPerAdv = 50;                              //gold paid for one reward video

    public static float windCoefficient = 0.1f;                     //wind force to drift and impulse
    public static float maxWindInChallenge = 5f;                    //cap of the wind in challenge mode

    /// <summary>
    /// The opponents start with this many too: AIPlayer.InitLevData fills their quivers from it.
    /// </summary>
    public static int challengeArrowCount = 10;                     //arrows at the start of a challenge
    public static int ticketCount = 3;                              //tickets of a new player

    public static int prepMissionCount = 10;                        //missions taken in order before the pool turns random
    public static float minDiffAwardTicket = 3f;                    //difficulty from which a mission also pays a ticket
    public static int skipGoldNeed = 100;                           //gold to skip a mission
    public static int castForExtralArrow = 20;                      //gold for an extra arrow at the end of a training level

    /// <summary>
    /// Not derived from playerCount, so the two must be changed together.
    /// </summary>
    public static int defaultRank = 100;                            //rank a challenge starts from: AIChallegeDataManager.playerCount + 1
    public static int[] challegeLevValue = {100, 200, 300, 400, 500};   //best challenge rings that end each player level
    public static int[] challegeLevReward = {50, 100, 150, 200, 250};   //gold for each level crossed; same length as challegeLevValue
}
