/*
 * Plain data holders filled from JSON level configs: a level's wind, target-movement and arrow
 * settings plus its list of goals.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTargetData
{
    public GameTargetType type;
    public int condData;

    public int passData;

    /// <summary>
    /// A goal is required unless the parser sets otherwise.
    /// </summary>
    public bool isNecessary=true ;
}
public class GameLevData
{
    #region 通用数据
    public int id;
    public List<GameTargetData> gameTargetList;
    public int reward;
    public float minWind;
    public float maxWind;
    public float distBridle;
    public MoveType bridleMoveType;
    public float bridleMoveRange;
    public float bridleMoveCycle;
    public int arrowCount;
    public float degreeOfDifficulty; // 难度系数
    public bool isOverAdvance; // 能否非完美通过 
    public string umengID;
    #endregion



}
