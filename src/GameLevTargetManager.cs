/*
 * Tracks the goals of the current level during play. ResetTargetData must be called first: it
 * pulls the level data from GameDataManager, takes its target list and builds zeroed counters and
 * reward flags, one per target, in matching order. While shots are resolved, ring scores, target
 * hits and misses are fed in through the three CheckChangeTargetRec methods, and each event only
 * moves the counters of targets whose type it concerns. The IsPass and IsFailed methods compare
 * each counter with that target's passData to decide early or final success, the star count and
 * the reward.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameLevTargetManager  {

    /// <summary>
    /// Set to the number of targets by ResetTargetData.
    /// </summary>
    public static int passNeedStar = 1;
    private static int targetCount = 0;
    /// <summary>
    /// Collects the ring bonus during play; BalanceAwardWhenFinish later turns it into the final
    /// reward.
    /// </summary>
    public static int award = 0;
    private static List<GameTargetData> gameTargetList = new List<GameTargetData>();

    private static GameLevData gameLevData;

    /// <summary>
    /// Indexed like gameTargetList. What a counter means depends on the target type: summed ring
    /// score for score targets, qualifying arrows for ring and bull's-eye targets, and misses for
    /// MissArrowLessThan.
    /// </summary>
    private static List<int> gameTargetRecord = new List<int>();                 //记录目标点击数据

    /// <summary>
    /// Reward-taken flags, indexed like gameTargetList and set only through SetPassed.
    /// </summary>
    private static List<bool> isPass = new List<bool>();                         //最后的奖励是否给了

    //重置关卡目标数据
    public static void ResetTargetData()
    {
         // Clears the lists first so that no entries from a previous level remain.
         gameTargetRecord.Clear();
         isPass.Clear();
        award = 0;
     
        // If no level data exists for the current mode, the next line throws
        // NullReferenceException.
        gameLevData = GameDataManager.GetGameLevData();

        gameTargetList = gameLevData.gameTargetList;

        passNeedStar = gameTargetList.Count;

        targetCount = gameTargetList.Count;
        for (int i = 0; i < gameTargetList.Count; i++)
        {
            gameTargetRecord.Add(0);
            isPass.Add(false);  
        }

       
    }

    //获取目标描述
    public static string GetTargetDesc(GameTargetData targetData)
    {
        // Returns a label without the pass value. Ring types embed condData; for example, AtRing
        // with condData 8 gives "Hit at 8 ring: ". Unknown types give an empty string.
        switch (targetData.type)
        {
            case GameTargetType.RequireSocre:
                return "Minimum point required: ";
            case GameTargetType.JustSocre:
                return "Making the final score to: ";
            case GameTargetType.MoreTanRings:
                return "Hit " + targetData.condData + " ring or above: ";
            case GameTargetType.MissArrowLessThan:
                return "Missed arrows less than: ";
            case GameTargetType.HitBullEye:
                return "Hit The Bull's Eye: ";
            case GameTargetType.AtRing:
                return "Hit at " + targetData.condData + " ring: ";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same labels with passData appended; for example, RequireSocre with passData 50 gives
    /// "Minimum point required: 50".
    /// </summary>
    public static string GetTargetDescForMission(GameTargetData targetData)
    {
        switch (targetData.type)
        {
            case GameTargetType.RequireSocre:
                return "Minimum point required: " + targetData.passData;
            case GameTargetType.JustSocre:
                return "Making the final score to: " + targetData.passData;
            case GameTargetType.MoreTanRings:
                return "Hit " + targetData.condData + " ring or above: " + targetData.passData;
            case GameTargetType.MissArrowLessThan:
                return "Missed arrows less than: " + targetData.passData;
            case GameTargetType.HitBullEye:
                return "Hit The Bull's Eye: " + targetData.passData;
            case GameTargetType.AtRing:
                return "Hit at " + targetData.condData + " ring: " + targetData.passData;
            default:
                return string.Empty;
        }
    }



    //获取关卡目标数据长度
    public static int GetTargetCount()
    {
        return targetCount;
    }

    //获取关卡中某个目标数据
    public static GameTargetData GetTargetConf(int targetNum)
    {
        // targetNum is zero-based; an index outside the list throws.
        return gameTargetList[targetNum];
    }

    //关卡目标统计数据
    public static void AddUpTarget(int targetNum)
    {
        // Increments the counter directly, without the type checks the Check methods apply.
        gameTargetRecord[targetNum]++;
    }


    //是否完成某个目标
    public static bool IsPassTarget (int targetNum , bool isFinishGame=true)
    {
        //判断是否完成目标，isFinishGame参数为判断是否弓箭已经射完了
        bool isPassed = false;

        // A miss limit can only be met once every arrow is shot, since more misses may still come.
        // For example, with passData 3, ending with 2 misses passes.
        if( gameTargetList[targetNum].type == GameTargetType.MissArrowLessThan)
        {
            if (isFinishGame)
            {
                if (gameTargetRecord[targetNum] < gameTargetList[targetNum].passData)
                {
                    isPassed = true;
                }
                else
                {
                    isPassed = false;
                }
            }
            else
            {
                isPassed = false;
            }

          
        }
        else if (gameTargetList[targetNum].type == GameTargetType.JustSocre)
        {
            // Needs an exact match: with passData 50, a score of 50 passes and 52 does not.
            if (gameTargetRecord[targetNum] == gameTargetList[targetNum].passData)
            {
                isPassed = true;
            }
            else
            {
                isPassed = false;
            }
    }
        else
        {
            // Every other type passes on reaching the threshold; for example, AtRing with condData
            // 10 and passData 2 passes after the second 10-ring arrow.
            if (gameTargetRecord[targetNum] >= gameTargetList[targetNum].passData)
            {
                isPassed = true;
            }
            else
            {
                isPassed = false;
            }
        }

        return isPassed;
    }

    //是否成功已经判断 
    public static bool CheckGameSuccessAdvance()
    {
        //提前判断是否成功

        if (gameLevData.isOverAdvance)
        {
            // Passing false makes miss-limit targets count as not yet met, so a level with a
            // necessary miss-limit target cannot succeed early.
            return IsPassThisLev(false);
        }


        return false;
    }

    //是否失败已经判断
    public static bool CheckGameFailedAdvance()
    {
        //提前判断是否失败

        if (gameLevData.isOverAdvance)
        {
            // Early failure is only checked on levels flagged isOverAdvance.
            return IsFailedThisLev();
        }
        return false;
    }

    //提前判断游戏是否失败
    public static bool IsFailedThisLev()
    {//判断必选目标已经是否失败
        // Only necessary targets can fail the level early.
        for (int i = 0; i < targetCount; i++)
        {
            if (gameTargetList[i].isNecessary)
            {
                if (IsFailedAdvance(i))
                {
                    return true;
                }
            }
        }
        return false;
    }

    //提前判断游戏某个目标是否失败
    public static bool IsFailedAdvance(int targetNum)
    {//判断目标是否已经失败
        bool isfailed = false;

        // Only two types can fail before the end. A miss limit fails once misses reach passData;
        // for example, with passData 3, the third miss fails it. An exact-score target fails once
        // the score goes above passData.
        if (gameTargetList[targetNum].type == GameTargetType.MissArrowLessThan)
        {
            if (gameTargetRecord[targetNum] >= gameTargetList[targetNum].passData)
            {
                isfailed = true;
            }
        }
        else if (gameTargetList[targetNum].type == GameTargetType.JustSocre)
        {
            if (gameTargetRecord[targetNum] > gameTargetList[targetNum].passData)
            {
                isfailed = true;
            }
        }

        return isfailed;
    }


    //判断游戏是否成功
    public static bool IsPassThisLev(bool isFinishGame = true)
    {//判断必选目标已经是否完成
        
            // Optional targets are ignored here; a level with no necessary target always passes.
            for (int i = 0; i < targetCount; i++)
            {
                if (gameTargetList[i].isNecessary)
                {
                    if (!IsPassTarget(i, isFinishGame))
                    {
                        return false;
                    }
                }
            }       
       
        return true;
    }

    //是否完成了足够数量的目标
    public static bool IsFinishTargets()
    {
        int passCount = 0;

        // Counts every target, necessary or not.
        for (int i = 0; i < GameLevTargetManager.GetTargetCount(); i++)
        {
            if (GameLevTargetManager.IsPassTarget(i,true))
            {
                passCount++;
            }
        }
        // Since passNeedStar equals the target count, this is true only when all targets pass.
        if (passCount >= passNeedStar)
        {
            return true;
        }

        return false; 
    }

    //获取完成的星数
    public static int GetFinishStar()
    {
        // One star per passed target; for example, 2 of 3 targets met gives 2.
        int passCount = 0;
        for (int i = 0; i < GameLevTargetManager.GetTargetCount(); i++)
        {
            if (GameLevTargetManager.IsPassTarget(i, true))
            {
                passCount++;
            }
        }

        return passCount;
    }

    //判断游戏是否成功
    public static bool IsFinishTrain()
    {

        // Only target 0 decides this.
        if (IsPassTarget(0,true))
        {
            return true;
        }

        return false;
    }

    //检查每射击一箭，目标检查是否在这个箭的数据里
    public static void CheckChangeTargetRecWithRing(int rings)
    {
        // Every ring result goes to all targets; ScoreTargetProc picks out the ones it affects.
        for (int i = 0; i < targetCount; i++)
        {
            ScoreTargetProc(rings,i);
        }
    }

    private static void ScoreTargetProc(int rings ,int targetNum)
    {
        switch (gameTargetList[targetNum].type)
        {
            case GameTargetType.RequireSocre:
            case GameTargetType.JustSocre:
                // Score targets add the ring value, so arrows of 8 and 9 make 17.
                gameTargetRecord[targetNum] += rings;
                break;
            case GameTargetType.MoreTanRings:
                // MoreTanRings counts arrows at or above condData, while AtRing below counts only
                // exact hits.
                if (rings >= gameTargetList[targetNum].condData)
                {
                    gameTargetRecord[targetNum]++;
                }
                break;
            case GameTargetType.AtRing:
                if (rings == gameTargetList[targetNum].condData)
                {
                    gameTargetRecord[targetNum]++;
                }
                break;
            default:
                break;
        }
    }

    //检查每射击一箭，目标检查是否在这个箭的数据里
    public static void CheckChangeTargetRecHitSomeThing()
    {
        for (int i = 0; i < targetCount; i++)
        {
            HitSomethingTargetProc( i);
        }
    }

    //射击到靶子
    private static void HitSomethingTargetProc(int targetNum)
    {
       // Each call adds one hit to every HitBullEye target.
       if(gameTargetList[targetNum].type == GameTargetType.HitBullEye)
        {
            gameTargetRecord[targetNum]++;
        }
    }

    //检查每射击一箭，目标检查是否在这个箭的数据里
    public static void CheckChangeTargetRecOutObj()
    {
        for (int i = 0; i < targetCount; i++)
        {
            OutObjTargetProc(i);
        }
    }

    //射偏时统计
    private static void OutObjTargetProc(int targetNum)
    {
        // Each call adds one miss to every miss-limit target.
        if (gameTargetList[targetNum].type == GameTargetType.MissArrowLessThan)
        {
            gameTargetRecord[targetNum]++;
        }
    }

    //当中靶心时判断靶子
    public static void CheckHitBridleEyes()
    {
        for (int i = 0; i < targetCount; i++)
        {
        }
    }

    //射中6环以上时累加奖励
    public static void AddAwardWhenHitBridle(int ring)
    {
        // Adds the amount by which the ring exceeds 6; a 9-ring adds 3, and rings of 6 or lower
        // add nothing.
        if (ring > 6)
        {
            award +=  ring - 6;
        }
    }

    //根据完成关数算一个总奖励
    public static void BalanceAwardWhenFinish(bool isSuccess)
    {
        if (isSuccess)
        {
            if (GameDataManager.gameMode == GameMode.mission)
            {
                // Mission mode replaces the collected ring bonus with a fixed amount based on
                // difficulty.
                award = BalanceMissionReward(gameLevData.degreeOfDifficulty);
            }
            else if (GameDataManager.gameMode == GameMode.train)
            {
                //根据星的级别加奖励
                int star = GetFinishStar();
                // Example: award 5, 3 stars and difficulty 1.5 give (5+30)*1.5 = 52.5, which the
                // cast truncates to 52.
                award = (int)((award + star * 10) * gameLevData.degreeOfDifficulty);
            }
            else
            {
                // Challenge mode, and any other mode, pays nothing here.
                award = 0;
            }
        }
        else
        {
            //如果失败没有任何奖励
            award = 0;
        }
    }

    //判断目标是否已经拿了奖励
    public static bool IsPassed(int index)
    {
        // index follows the target order set by ResetTargetData.
        return isPass[index];
    }
    //设置目标已经拿了奖励
    public static void SetPassed(int index,bool value)
    {
        isPass[index] = value;
    }
    //根据任务星级计算奖励
    public static int BalanceMissionReward(float degreeOfDifficulty)
    {
       // The reward is 50 times the difficulty, rounded; for example, difficulty 1.3 gives 65.
       return (int)Mathf.Round(50 * degreeOfDifficulty);
    }


}
