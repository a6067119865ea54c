/*
 * Holds the game's global progress as static state and persists it through PlayerPrefs: gold,
 * tickets, and for train mode the level table, per-level record and star arrays, and the highest
 * unlocked level. LoadTrainData must run before the train getters and setters, because it sizes
 * the record and star arrays from the level count it reads from the config. After that, each
 * setter updates the in-memory copy and saves at once. GetGameLevData is the single place that
 * picks the level data for the current mode, handing off to the mission or challenge managers.
 */
using UnityEngine;
using System.Collections.Generic;


//游戏数据管理

public class GameDataManager : MonoBehaviour {

    public static bool isGameInit = false;                          //游戏数据是否已经初始化

    /// <summary>
    /// Selects which data source GetGameLevData reads from.
    /// </summary>
    public static GameMode gameMode = GameMode.train;                //游戏模式
    public static int gold = 0;                                     //金币数据
    public static int ticket = 0;                                   //挑战券数据

    public int arrowCount;                                          //箭总个数
    public int extarrowCount;                                       //额外增加的箭个数（当前主角有限的箭不够时，快速重新装箭的备用箭）

    public static bool isTrainDataLoaded = false;                   //练习数据是否已经导入
    private static List<GameLevData> trainLevDatas = new List<GameLevData>();    //练习数据集
    public static int totalTrainLevel = 0;                          //练习场景关卡总数
    private static int unlockTrainLevel = 1;                        //可以解锁练习场景的关卡
    public static int curTrainLevel = 1;                            //当前练习场景关卡（默认为1）
    public static int[] TrainHistoryRecord;                         //历史记录关卡数据
    public static int[] TrainStar;                           //历史记录星级数据

    //重置游戏数据
    public static void ResetGameData()
    {
        // Removes every saved key, but the static fields keep their current values, and
        // isTrainDataLoaded stays true, so LoadTrainData will not re-read them.
        PlayerPrefs.DeleteAll();
    }
    //导入金币数据
    public static void LoadGameMoney()
    {
        // On a fresh save, tickets start at GameConfig.ticketCount and gold starts at 0.
        ticket = PlayerPrefs.GetInt("GameTicket", GameConfig.ticketCount);
        gold = PlayerPrefs.GetInt("GameGold", 0);
    }

    //导入练习场景数据
    public static void LoadTrainData()
    {
        // Loads only once per run; later calls do nothing.
        if (!isTrainDataLoaded)
        {
            trainLevDatas = JsonUtil.parseMissionDatas("Conf/TrainLevData", "trainLevData");
            totalTrainLevel = trainLevDatas.Count;
            // totalTrainLevel must already be set here, because the two reads below size their
            // arrays from it.
            ReadLocalTrainHistRcd();
            ReadLocalTrainStar();
            ReadLocalTrainData();

            isTrainDataLoaded = true;
        }
    }

    //变更金币数据
    public static bool ChangeGold(int count)
    {
        // A negative count spends gold. For example, gold 30 with count -50 gives -20, so the
        // change is rejected, gold stays 30 and the method returns false.
        int changeData = gold + count;
        
        if (changeData >= 0)
        {
            gold = changeData;
            PlayerPrefs.SetInt("GameGold", gold);
            PlayerPrefs.Save();
            return true;
        }
        else
        {
            return false;
        }
    }

    //变更挑战机会数据
    public static bool ChangeTicket(int count)
    {
        // Same rule as ChangeGold: the ticket total may never go below zero, and a rejected change
        // saves nothing.
        int changeData = ticket + count;
        if (changeData >= 0)
        {
            ticket = changeData;
            PlayerPrefs.SetInt("GameTicket", ticket);
            PlayerPrefs.Save();
            return true;
        }
        else
        {
            return false;
        }
    }

    //练习场景
    //读取练习场景历史记录
    public static void ReadLocalTrainHistRcd()
    {
        // Slot i holds level i+1.
        TrainHistoryRecord = new int[totalTrainLevel];
     
        for (int i = 0; i < totalTrainLevel; i++)
        {
            // The key is the fixed prefix plus the zero-based index, so level 3 is stored under
            // index 2.
            string keyString = " TrainHistRec" + i;
            TrainHistoryRecord[i] = PlayerPrefs.GetInt(keyString, 0);
        }
    }

    //设置练习场景历史记录
    public static void SetTrainHisRcd(int level, int value)
    {
        // Callers pass a 1-based level; it is made zero-based so that both the array slot and the
        // key match ReadLocalTrainHistRcd.
        level--;
        string keyString = " TrainHistRec" + level;
        TrainHistoryRecord[level] = value;
        PlayerPrefs.SetInt(keyString, value);
        PlayerPrefs.Save();
    }

    //获取练习场景历史记录
    public static int GetTrainHisRcd(int level)
    {
        // Takes a 1-based level; level 0 or a level above totalTrainLevel throws
        // IndexOutOfRangeException.
        return TrainHistoryRecord[level-1];
    }

    //读取练习场景历史星数据
    public static void ReadLocalTrainStar()
    {
        // Built the same way as the history record array: one zero-based slot per level,
        // defaulting to 0.
        TrainStar = new int[totalTrainLevel];

        for (int i = 0; i < totalTrainLevel; i++)
        {
            string keyString = " TrainStar" + i;
            TrainStar[i] = PlayerPrefs.GetInt(keyString, 0);
        }
    }

    //设置练习场景历史星数据
    public static void SetTrainStar(int level, int value)
    {
        // Converts the 1-based level to zero-based, like SetTrainHisRcd.
        level--;
        string keyString = " TrainStar" + level;
        TrainStar[level] = value;
        PlayerPrefs.SetInt(keyString, value);
        PlayerPrefs.Save();
    }

    //获取练习场景历史星数据
    public static int GetTrainStar(int level)
    {
        return TrainStar[level - 1];
    }

    //读取练习场景数据
    public static void ReadLocalTrainData()
    {
        // The default of 1 means that only the first level is open on a fresh save.
        unlockTrainLevel = PlayerPrefs.GetInt("UnlockTrainLev", 1);
    }

    //获取最大可挑战练习场景的关卡
    public static int GetUnlockTrainLev()
    {
        return unlockTrainLevel;
    }

    //设置最大可挑战练习场景的关卡
    public static void SetUnlockTrainLev( int value)
    {
        // The value is stored exactly as given and saved immediately.
        unlockTrainLevel = value;
        PlayerPrefs.SetInt("UnlockTrainLev", value);
        PlayerPrefs.Save();
    }

    //获取练习场景数据
    public static GameLevData GetTrainLevData(int id)
    {
        // id is zero-based here; the method returns null for an empty table or for an id past the
        // end.
        if (trainLevDatas.Count == 0 || id >= trainLevDatas.Count) return null;
        return trainLevDatas[id];
    }

    //获取练习，任务，比赛对应的关卡数据
    public static GameLevData GetGameLevData()
    {
        GameLevData levdata=null;


        if (gameMode == GameMode.train)
        {
            // curTrainLevel is 1-based, so level 1 reads entry 0.
            levdata= GetTrainLevData(curTrainLevel - 1);
        }
        else if (gameMode == GameMode.mission)
        {
            levdata= MissionDataManager.GetCurMissionLevData();
        }
        else if (gameMode == GameMode.challenge)
        {
            levdata = ChallengeDataManager.GetCurRoundData();
        }


        // Null when the mode matches none of the three branches or when the lookup finds nothing.
        return levdata;
    }


}
