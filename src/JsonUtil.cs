/*
 * Loads JSON text assets from Resources and turns them into config objects for levels, equipment,
 * item properties, tutorials and recharge offers. Each parser loads the asset, parses it with
 * SimpleJSON, takes the array under a key and copies fields element by element, casting integers
 * to enums where needed. The three level parsers read the same per-level fields; only the mission
 * parser fills goal lists, and the olympics parser sets no umengID. Every call builds new lists,
 * so callers hold their own copies.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
public class JsonUtil
{
    // 解析单个排名关卡数据
    public static List<GameLevData> parseMissionDatas(string path, string dataKey)
    {
        // Resources.Load takes a path relative to a Resources folder with no extension; a missing
        // asset gives null here and the next line then throws.
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        List<GameLevData> levDatas = new List<GameLevData>();
        JSONNode levLink = jsonNode[dataKey];
        for (int i = 0; i < levLink.Count; ++i)
        {
            GameLevData levData = new GameLevData();
            // SimpleJSON's AsInt, AsFloat and AsBool fall back to zero or false when a field is
            // missing, so an absent field quietly becomes zero instead of failing.
            levData.id = levLink[i]["id"].AsInt;
            levData.reward = levLink[i]["reward"].AsInt;
            levData.arrowCount = levLink[i]["arrowCount"].AsInt;
            levData.degreeOfDifficulty = levLink[i]["degreeOfDifficulty"].AsFloat;
            levData.minWind = levLink[i]["minWind"].AsFloat;
            levData.maxWind = levLink[i]["maxWind"].AsFloat;
            levData.distBridle = levLink[i]["distBridle"].AsFloat;
            // The stored integer is cast straight to MoveType; C# accepts any integer here,
            // including ones with no named member.
            levData.bridleMoveType = (MoveType)levLink[i]["bridleMoveType"].AsInt;
            levData.isOverAdvance = levLink[i]["isOverAdvance"].AsBool;
            // // 默认是不运动，如果有运动，则添加非0值
            if (levData.bridleMoveType == MoveType.stationary)
            {
                levData.bridleMoveRange = 0;
                levData.bridleMoveCycle = 0;
            }
            else
            {
                levData.bridleMoveRange = levLink[i]["bridleMoveRange"].AsFloat;
                levData.bridleMoveCycle = levLink[i]["bridleMoveCycle"].AsFloat;
            }

            // 关卡目标解析
            levData.gameTargetList = new List<GameTargetData>();
            // Goals come from the level's targetData array and are appended in file order.
            JSONNode targetLink = levLink[i]["targetData"];
            for (int j = 0; j < targetLink.Count; ++j)
            {
                GameTargetData gameTargetData = new GameTargetData();
                // Goal types are stored as integers and cast to GameTargetType.
                gameTargetData.type = (GameTargetType)(targetLink[j]["type"].AsInt);
                gameTargetData.condData = targetLink[j]["condData"].AsInt;
                gameTargetData.passData = targetLink[j]["passData"].AsInt;
                // isNecessary is stored as a number: 0 becomes false and any other value true, and
                // a missing field reads as 0, so such goals become optional despite the class
                // default of true.
                gameTargetData.isNecessary = System.Convert.ToBoolean(targetLink[j]["isNecessary"].AsInt);
                levData.gameTargetList.Add(gameTargetData);
            }

            // The tracking id is the file's top-level umengID string followed by id+1, not a
            // per-level field: with umengID "lev" and id 4 the result is "lev5".
            levData.umengID = jsonNode["umengID"] + (levData.id + 1);
            levDatas.Add(levData);
        }
        return levDatas;
    }

    public static List<PropTypeData> parsePropTypeDatas()
    {
        // Path and key are fixed here, unlike the level parsers that take them as arguments.
        string path = "Conf/EquipPropertyConf";
        string dataKey = "propTypeDatas";
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        List<PropTypeData> propTypes = new List<PropTypeData>();
        JSONNode propTypeLink = jsonNode[dataKey];
        for (int i = 0; i < propTypeLink.Count; ++i)
        {
            PropTypeData propTypeData = new PropTypeData();
            propTypeData.type = propTypeLink[i]["type"].AsInt;
            propTypeData.name = propTypeLink[i]["name"];
            propTypeData.desc = propTypeLink[i]["desc"];
            propTypeData.levelDataList = new List<PropLevData>();
            // Each property type keeps its per-level effect values in file order; level numbers
            // are copied as given, not used as indexes.
            JSONNode propLevLink = propTypeLink[i]["levelDatas"];
            for (int j = 0; j < propLevLink.Count; ++j)
            {
                PropLevData propLevData = new PropLevData();
                propLevData.level = propLevLink[j]["level"].AsInt;
                propLevData.effectData = propLevLink[j]["effectData"].AsFloat;
                propTypeData.levelDataList.Add(propLevData);
            }
            propTypes.Add(propTypeData);
        }
        return propTypes;
    }

    
    /// <summary>
    /// Returns both the full equipment list and the ids handed to a new player, read from two
    /// top-level arrays of the same file.
    /// </summary>
    public static EquipConfData parseEquipDatas()
    {
        string path = "Conf/EquipConf";
        string dataKey = "EquipDatas";
        string newPlayerDataKey = "newPlayerEquips";
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        EquipConfData equipConfData = new EquipConfData();
        equipConfData.equipDataList = new List<EquipData>();
        JSONNode equipLink = jsonNode[dataKey];
        for (int i = 0; i < equipLink.Count; ++i)
        {
            EquipData equipData = new EquipData();
            equipData.id = equipLink[i]["id"].AsInt;
            // The JSON key here is equipType, while the field is type.
            equipData.type = (EquipType)(equipLink[i]["equipType"].AsInt);
            equipData.name = equipLink[i]["name"];
            equipData.price = equipLink[i]["price"].AsInt;
            equipData.fileName = equipLink[i]["fileName"];
            equipData.shopScale = equipLink[i]["shopScale"].AsFloat;
            equipData.desc = equipLink[i]["desc"];
            equipData.umengID = equipLink[i]["umengID"];

            // 获取弓箭挂载偏移
            if (equipLink[i]["arrowOffset"] != null)
            {
                equipData.arrowOffset.x = equipLink[i]["arrowOffset"]["x"].AsFloat;
                equipData.arrowOffset.y = equipLink[i]["arrowOffset"]["y"].AsFloat;
                equipData.arrowOffset.z = equipLink[i]["arrowOffset"]["z"].AsFloat;
            }
            // 获取弓挂载偏移
            if (equipLink[i]["armOffset"] != null)
            {
                equipData.armOffset.x = equipLink[i]["armOffset"]["x"].AsFloat;
                equipData.armOffset.y = equipLink[i]["armOffset"]["y"].AsFloat;
                equipData.armOffset.z = equipLink[i]["armOffset"]["z"].AsFloat;
            }

            // 装备属性解析
            equipData.levelDataList = new List<EquipsPropLevData>();
            // Properties sit under the key Propetys, each pairing a property type with its effect
            // level from Effectlev.
            JSONNode levDatas = equipLink[i]["Propetys"];

            for (int j = 0; j < levDatas.Count; ++j)
            {
                EquipsPropLevData equipsPropLevData = new EquipsPropLevData();
                equipsPropLevData.level = levDatas[j]["Effectlev"].AsInt;
                equipsPropLevData.propType = levDatas[j]["type"].AsInt;
                equipData.levelDataList.Add(equipsPropLevData);
            }
            equipConfData.equipDataList.Add(equipData);
        }
        // Starter equipment is a separate top-level array of objects; only each one's id field is
        // kept.
        equipConfData.newPlayerEquipId = new List<int>();
        JSONNode newPlayerEquipLink = jsonNode[newPlayerDataKey];
        for (int i = 0; i < newPlayerEquipLink.Count; ++i)
        {
            int equipId = newPlayerEquipLink[i]["id"].AsInt;
            equipConfData.newPlayerEquipId.Add(equipId);
        }
       
        return equipConfData;
    }

    public static List<GameCourseData> parseCourseDatas()
    {
        string path = "Conf/GameCourse";        
        string dataKey = "CourseDatas";
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        List<GameCourseData> courseData = new List<GameCourseData>();
        JSONNode courseLink = jsonNode[dataKey];
        for (int i = 0; i < courseLink.Count; ++i)
        {
            GameCourseData gameCourseData = new GameCourseData();
            gameCourseData.id = courseLink[i]["id"].AsInt;
            // Tutorial steps are kept in file order; step numbers are copied, not sorted.
            gameCourseData.steps = new List<CourseStep>();
            JSONNode stepLink = courseLink[i]["stepDatas"];
            for (int j = 0; j < stepLink.Count; ++j)
            {
                CourseStep courseStep = new CourseStep();
                courseStep.step = stepLink[j]["step"].AsInt;
                courseStep.desc = stepLink[j]["desc"];
                gameCourseData.steps.Add(courseStep);
            }
            courseData.Add(gameCourseData);
        }
        return courseData;
    }

    public static List<RechargeData> ParseRechargeDatas() {
        string path = "Conf/RechargeConf";
        string dataKey = "RechargeDatas";
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        List<RechargeData> recharges = new List<RechargeData>();
        JSONNode rechargeLink = jsonNode[dataKey];
        for (int i = 0; i < rechargeLink.Count; ++i)
        {
            RechargeData rechargeData = new RechargeData();
            rechargeData.id = rechargeLink[i]["id"].AsInt;
            // The rmb amount is read as a float so fractional prices survive, while coins stay an
            // integer.
            rechargeData.rmb = rechargeLink[i]["rmb"].AsFloat;
            rechargeData.coins = rechargeLink[i]["coins"].AsInt;
            rechargeData.desc = rechargeLink[i]["desc"];
            rechargeData.coinPath = rechargeLink[i]["coinPath"];
            rechargeData.productid = rechargeLink[i]["productid"];
            recharges.Add(rechargeData);
        }
        return recharges;
    }

    // 解析随机赛关卡数据

    public static List<GameLevData> parseChallengeDatas(string path, string dataKey)
    {
        // Reads the same level fields as parseMissionDatas, but targetData is ignored, so every
        // challenge level gets an empty goal list.
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        List<GameLevData> levDatas = new List<GameLevData>();
        JSONNode levLink = jsonNode[dataKey];
        for (int i = 0; i < levLink.Count; ++i)
        {
            GameLevData levData = new GameLevData();
            levData.id = levLink[i]["id"].AsInt;
            levData.reward = levLink[i]["reward"].AsInt;
            levData.arrowCount = levLink[i]["arrowCount"].AsInt;
            levData.degreeOfDifficulty = levLink[i]["degreeOfDifficulty"].AsFloat;
            levData.minWind = levLink[i]["minWind"].AsFloat;
            levData.maxWind = levLink[i]["maxWind"].AsFloat;
            levData.distBridle = levLink[i]["distBridle"].AsFloat;
            levData.bridleMoveType = (MoveType)levLink[i]["bridleMoveType"].AsInt;
            levData.isOverAdvance = levLink[i]["isOverAdvance"].AsBool;

            // 默认是不运动，如果有运动，则添加非0值
            if (levData.bridleMoveType == MoveType.stationary)
            {
                levData.bridleMoveRange = 0;
                levData.bridleMoveCycle = 0;
            }
            else
            {
                levData.bridleMoveRange = levLink[i]["bridleMoveRange"].AsFloat;
                levData.bridleMoveCycle = levLink[i]["bridleMoveCycle"].AsFloat;
            }

            // 关卡目标解析
            levData.gameTargetList = new List<GameTargetData>();

            // Same tracking-id rule as mission levels: top-level umengID followed by id+1.
            levData.umengID = jsonNode["umengID"] + (levData.id + 1);
            levDatas.Add(levData);
        }
        return levDatas;
    }

	// 解析奥运关卡数据
	public static List<GameLevData> parseOlympicsDatas(string path, string dataKey)
	{
		// Olympics levels are read like challenge levels, with empty goal lists, but no tracking
		// id is built for them.
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		JSONNode jsonNode = JSON.Parse(textAsset.text);
		List<GameLevData> levDatas = new List<GameLevData>();
		JSONNode levLink = jsonNode[dataKey];
		for (int i = 0; i < levLink.Count; ++i)
		{
			GameLevData levData = new GameLevData();
			levData.id = levLink[i]["id"].AsInt;
			levData.reward = levLink[i]["reward"].AsInt;
			levData.arrowCount = levLink[i]["arrowCount"].AsInt;
			levData.degreeOfDifficulty = levLink[i]["degreeOfDifficulty"].AsFloat;

			levData.minWind = levLink[i]["minWind"].AsFloat;
			levData.maxWind = levLink[i]["maxWind"].AsFloat;
			levData.distBridle = levLink[i]["distBridle"].AsFloat;
			levData.bridleMoveType = (MoveType)levLink[i]["bridleMoveType"].AsInt;
			levData.isOverAdvance = levLink[i]["isOverAdvance"].AsBool;
			// // 默认是不运动，如果有运动，则添加非0值
			if (levData.bridleMoveType == MoveType.stationary)
			{
				levData.bridleMoveRange = 0;
				levData.bridleMoveCycle = 0;
			}
			else
			{
				levData.bridleMoveRange = levLink[i]["bridleMoveRange"].AsFloat;
				levData.bridleMoveCycle = levLink[i]["bridleMoveCycle"].AsFloat;
			}
			
			// 关卡目标解析
			levData.gameTargetList = new List<GameTargetData>();
			
			// No umengID is assigned, so these entries keep the default null.
			levDatas.Add(levData);
		}
		return levDatas;
	}
}
