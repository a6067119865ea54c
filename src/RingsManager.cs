/*
 * Keeps the running ring score in static fields, so other code can read it without a reference.
 * The text shows the score, and in training mode also the first target's pass value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RingsManager:MonoBehaviour {

    public static int totalScore = 0;//結果文本
    public static int curRing;
    public Text text;//顯示文本
    //一開始的時候環數是零
    void Awake()
    {
        totalScore = 0;
        curRing = 0;
    }


    //初始化所有數值
	void Start () 
	{
		curRing = 0;
        if (GameDataManager.gameMode == GameMode.challenge)
        {
            // Challenge mode carries on from ChallengeDataManager.curRings instead of starting at
            // zero.
            totalScore = ChallengeDataManager.curRings;
        }
        else
            totalScore = 0;

        RefreshUi();
	}

    //刷新UI
    public void RefreshUi()
    {
        // Training shows progress against the first target's pass value, e.g. "35/50".
        if (GameDataManager.gameMode == GameMode.train)
        {
            text.text = totalScore.ToString() + "/" + GameLevTargetManager.GetTargetConf(0).passData;
        }
        else
            text.text = totalScore.ToString();       
    }
    //添加分數
    public void AddScore(int socre)
    {
        // Does not update the text; callers must call RefreshUi to show the new total.
        totalScore += socre;     
    }
}
