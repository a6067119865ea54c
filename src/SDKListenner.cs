/*
 * Polls GameSDKManager.status each frame when the SDK is enabled. A waiting status is timed, and
 * once it has lasted GameConfig.waitingTimeForSDK seconds it is forced back to idle. A complete
 * status is reset to idle at once. The timer restarts in both cases.
 */
using UnityEngine;

public class SDKListenner : MonoBehaviour
{
	float lstnTime;//記錄時間
	ChallengeRankingManager challengeRankManager;
	void Start()
	{
		lstnTime = 0;
		challengeRankManager = GameObject.Find ("UIControl").GetComponent<ChallengeRankingManager> ();
	}

	void Update()
	{
        if(!GameConfig.isUseSDK)
            return;
        //如果目前正在等待狀態
        if (GameSDKManager.status == SDKStatus.waiting)
        {            
            //判斷時間是否已經超過最大等待時間
            if (lstnTime < GameConfig.waitingTimeForSDK)
            {
                //記錄已經等待多久                
                lstnTime += Time.deltaTime;
            }
            else
            {
                if (GameSDKManager.eventType == SDKEventType.loadChallengeScoreRank)
                {
                }
                //如果該時間為0，代表目前狀態為非等待狀態
                lstnTime = 0;             
                //把SDK的狀態設定為空閒
                GameSDKManager.status = SDKStatus.idle;
            }
        }//如果SDK的狀態為成功
        else if (GameSDKManager.status == SDKStatus.compelete)
        {           
            //如果該時間為0，代表目前狀態為非等待狀態
            lstnTime = 0;           
            //把SDK的狀態設定為空閒
            GameSDKManager.status = SDKStatus.idle;
            if (GameSDKManager.eventType == SDKEventType.loadChallengeScoreRank)
            {
            }
        }
	}
}
