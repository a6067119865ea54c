/*
 * When the scene wakes, reads the current level data and spawns the target prefab that matches its
 * movement type.
 */
using UnityEngine;


//游戏环境初始化
public class GameSenceInitor : MonoBehaviour {

    public GameObject bridleFrame;
    public GameObject shootPlayer;
    public GameObject gameInfo;

    void Awake()
    {
        CreateBridle();
    }

    // Update is called once per frame
    void Update () {
	
	}

    //创建靶子
    void CreateBridle()
    {        
        GameLevData gameLevData =  GameDataManager.GetGameLevData();
        MoveType moveType = gameLevData.bridleMoveType;   

        string bridlePrefabName = "StandBridle";

        // Linear movement uses the moving prefab; stationary and any other type fall back to
        // "StandBridle".
        if (moveType == MoveType.line)
        {
            bridlePrefabName = "LineMoveBridle";
        }
        else if (moveType == MoveType.stationary)
        {
            bridlePrefabName = "StandBridle";
        }

        bridleFrame = ResourceManager.CreateGameObj(bridlePrefabName);
    }


}
