/*
 * On start, loads training data and then mission data through their static managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitGameData : MonoBehaviour {
	void Start () {
        InitData();   
	}

    private void InitData()
    {
        GameDataManager.LoadTrainData();
        MissionDataManager.InitMissionData();
    } 
}
