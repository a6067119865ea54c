/*
 * Runs mission mode. It loads the mission table from config and records completion in a bit set
 * saved through PlayerPrefsX. From that bit set it keeps a list of unfinished mission ids, plus a
 * saved pool of up to five ids offered to the player. InitMissionData runs these steps once and in
 * order, because the unfinished list depends on the bit set and rebuilding the pool depends on the
 * unfinished list. curIndex picks a pool slot, and GetCurMissionLevData resolves that slot through
 * the pool to mission data, which GameDataManager reads in mission mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class MissionDataManager  {

    private static List<GameLevData> missionDatas = new List<GameLevData>();

    /// <summary>
    /// Holds ids, meaning positions in missionDatas, in ascending order after
    /// ResetUncompeleteMissions.
    /// </summary>
    private static List<int> uncompeleteMissions = new List<int>();   //当前未完成的任务 id

    private static List<int> curMissions = new List<int>();           //当前任务Pool

    /// <summary>
    /// Bit id%32 of word id/32 is set once mission id is finished.
    /// </summary>
    private static int[] mapsetMission;

    public static bool isMissionDataLoaded = false;

    public static int curIndex = 0;                       //New select mission index

     //初始化任务数据
    public static void InitMissionData()
    {
        if (!isMissionDataLoaded)
        {
            missionDatas = JsonUtil.parseMissionDatas("Conf/MissionsData", "missionData");
            LoadLoacalMapsetMission();
            ResetUncompeleteMissions();
            ReadLocalMissionsPool();
            isMissionDataLoaded = true;
        }
    }

    //读取本地任务数据
    public static void LoadLoacalMapsetMission()
    {
        // There are 32 bits per word and the array length is count/32+1; for example, 70 missions
        // need 3 words, covering ids 0 to 95.
        int oneBitTypeCount = sizeof(int) * 8;
        int arrayResLength = missionDatas.Count / oneBitTypeCount + 1;

        mapsetMission = new int[arrayResLength];

        for (int i = 0; i < arrayResLength; i++)
            mapsetMission[i] = 0;
        // Saved bits are OR-ed into a zeroed array, then written back so the stored array has the
        // current length.
        int[] temp = PlayerPrefsX.GetIntArray("mapsetMission");
        for (int i = 0; i < temp.Length; i++)
        {
            mapsetMission[i] = mapsetMission[i] | temp[i];
        }

        PlayerPrefsX.SetIntArray("mapsetMission", mapsetMission);
    }

    public static void SaveLoacalMapsetMission()
    {
        PlayerPrefsX.SetIntArray("mapsetMission", mapsetMission);
    }


    //按照id得到任务数据
    public static bool GetBitmapMission(int id)
    {
        int oneBitTypeCount = sizeof(int) * 8;
        // For example, id 37 gives word 1, bit 5 and mask 32.
        int bit_index = id / oneBitTypeCount;         //求出数组的下标，一个int占了4个字节，一个字节八个比特位置
        int bit_pos = id % oneBitTypeCount;           //求出这个下标偏移的比特位置

        int p = 1 << bit_pos;                             //移位之后得到我们要保存的这个int型8位中的某一位是1

        return Convert.ToBoolean(mapsetMission[bit_index] & p);//0或非零,bool类型的结果
    }

    public static void SetBitmapMission(int id, bool isFinish)
    {
        int oneBitTypeCount = sizeof(int) * 8;
        int bit_index = id / oneBitTypeCount;         //求出数组的下标，一个int占了4个字节，一个字节八个比特位置
        int bit_pos = id % oneBitTypeCount;           //求出这个下标偏移的比特位置

        int p = 1 << bit_pos;                             //移位之后得到我们要保存的这个int型8位中的某一位是1 

        if (isFinish)
        {
            // Sets or clears the bit, and the whole array is saved immediately below.
            mapsetMission[bit_index] = mapsetMission[bit_index] | p;
        }
        else
        {
            mapsetMission[bit_index] = mapsetMission[bit_index] & ~p;
        }


        PlayerPrefsX.SetIntArray("mapsetMission", mapsetMission);
    }

    //返回任务数据数量
    public static int GetMissionCount()
    {
        return missionDatas.Count;
    }

    //返回任务数据对象
    public static GameLevData GetMissionData(int id)
    {
        if (missionDatas.Count == 0 || id >= missionDatas.Count) return null;
        return missionDatas[id];
    }

    //返回未完成任务数量
    public static int GetUncompleteMissionCount()
    {
        return uncompeleteMissions.Count;
    }

    //重置未完成的数据
    public static void ResetUncompeleteMissions()
    {
        uncompeleteMissions.Clear();

        //遍历所有未完成的数据
        for (int i = 0; i < missionDatas.Count; i++)
        {
            // Any id whose bit is clear counts as unfinished.
            if (!GetBitmapMission (i))
            {
                uncompeleteMissions.Add(i);
            }
        }
    }

    //设置完成的某个任务
    public static void FinishOneMission(int id)
    {
        SetBitmapMission( id, true);

        // Removes the id from the unfinished list if present; the pool is left unchanged.
        int index =  uncompeleteMissions.IndexOf(id);
        if (index != -1)
        {
            uncompeleteMissions.RemoveAt(index);
        }
    }

    //是否能刷新任务数据，限制器
    public static bool CanReflushMission()
    {
        // Refuses a refresh while fewer than prepMissionCount missions are finished, and also when
        // five or fewer unfinished missions remain.
        if (uncompeleteMissions.Count > missionDatas.Count - GameConfig.prepMissionCount)
        {
            return false;
        }


        if (uncompeleteMissions.Count <= 5)
        {
            return false;
        }

        return true;
    }

    //刷新当前的任务Pool
    public static int GenerateBatchMission()
    {
        curMissions.Clear();
        int batchMissionCount = 5;
        // With five or fewer left, the pool takes all of them and the method returns that count,
        // which may be 0.
        if (uncompeleteMissions.Count  <= batchMissionCount) {
            for (int j = 0; j < uncompeleteMissions.Count; j++)
            {
                curMissions.Add(uncompeleteMissions[j]);
            }
            PlayerPrefsX.SetIntList("MissionPool", curMissions);
            return uncompeleteMissions.Count;
        }

        // While fewer than prepMissionCount missions are finished, the pool takes the first five
        // unfinished ids in order.
        if (uncompeleteMissions.Count > missionDatas.Count - GameConfig.prepMissionCount) {
            for (int j = 0; j < batchMissionCount; j++)
            {
                curMissions.Add(uncompeleteMissions[j]);
            }
        } else {
            // Otherwise it draws five distinct random ids; the retry loop ends because more than
            // five candidates exist.
            for (int i = 0; i < batchMissionCount; i++)
            {
                int ranNum = -1;
                int data = -1;
                do {
                    ranNum = UnityEngine.Random.Range(0, uncompeleteMissions.Count);
                    data = uncompeleteMissions[ranNum];
                } while (curMissions.IndexOf(data) >= 0);

                curMissions.Add(data);
            }
        }

        PlayerPrefsX.SetIntList("MissionPool", curMissions);

        return batchMissionCount;
    }

    //领取任务奖励完了之后，应该从任务池中移除
    public static void RemoveMissionAfterAward(int index)
    {
        // index is a position in the pool, not a mission id; later slots shift down by one.
        curMissions.RemoveAt(index);

        PlayerPrefsX.SetIntList("MissionPool", curMissions);
    }

    //读取当前的任务Pool
    public static List<int> GetCurMissionsPool()
    {
        // Returns the live list, so changes made by callers change the pool.
        return curMissions;
    }



    //读取当前的任务Pool 
    private static void ReadLocalMissionsPool()
    {
        // An empty saved pool is rebuilt at once.
        curMissions = PlayerPrefsX.GetIntList("MissionPool");
        if(curMissions.Count == 0)
        {
            GenerateBatchMission();
        }
    }

    //读取当前任务池对应的奖励状态
    private static void ReadLocalMissionsAwards()
    {
        if (curMissions.Count == 0)
        {
            GenerateBatchMission();
        }
    }

    //获取当前DataId
    public static int GetCurMissionDataId()
    {
        // Maps the selected pool slot to a mission id.
        return curMissions[curIndex];
    }   

    //获取任务数据
    public static GameLevData GetCurMissionData(int index)
    {
        // index is a pool slot, not a mission id.
        return missionDatas[curMissions[index]];
    }

    //得到当前训练场景数据
    public static GameLevData GetCurMissionLevData()
    {
        return missionDatas[GetCurMissionDataId()];
    }
}
