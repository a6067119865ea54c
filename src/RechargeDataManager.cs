/*
 * Keeps the recharge offers parsed by JsonUtil. InitRechargeDataList must run first, since the
 * other calls use the list. Out-of-range indices give null from the getter.
 */
using UnityEngine;
using System.Collections.Generic;

public class RechargeDataManager  {

    private static List<RechargeData> rechargeDataList;


    //初始化充值数据
    public static void InitRechargeDataList()
    {
        rechargeDataList = JsonUtil.ParseRechargeDatas();
    }

    //得到充值数据
    public static RechargeData GetRechargeData(int index)
    {
        if (index < 0 || index >= rechargeDataList.Count) return null;
        return rechargeDataList[index];
    }

    //返回当前充值数据有多少种
    public static int GetRechargetDatasCount()
    {
        return rechargeDataList.Count;
    }

    //设置当前充值数据的当地价格
    public static void SetRechargetDataLocalPrice(int index,string price)
    {
        // An out-of-range index is ignored without error.
        if (index>=0&& index < rechargeDataList.Count)
        {
            rechargeDataList[index].price = price;
        }
    }
}
