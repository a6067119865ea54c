/*
 * Mutable holder for score, user id and gem collection counters.
 */
using UnityEngine;

public class SDKProcessData
{
    public int score = 0;
    public string usrId = string.Empty;
    public int curCollectCount = 0; //收集够三个小宝石赠送一次生命值，重置为0
    public int collectCount = 0;    //目前游戏中已经收集了的小宝石计数
}
