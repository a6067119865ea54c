/*
 * Sets up and shows the arrow counter: other modes show remaining arrows out of the level's total,
 * while challenge mode carries arrows between stages and also shows a round number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowCountManager : MonoBehaviour {


	public int arrowCount;
	public int curRoundArrowCount;
	public Text text;
	public Text txtRoundArrowCount;
	// Use this for initialization
	void Start () {
		arrowCount=GameDataManager.GetGameLevData().arrowCount;
		curRoundArrowCount = 1;
		// 如果是随机挑战赛模式
		if (GameDataManager.gameMode == GameMode.challenge) {
		    //获取剩余箭数
			if(ChallengeDataManager.curIndex!=0)
			{
				// Later challenge stages continue with the arrows left from earlier stages instead
				// of a fresh count.
				arrowCount = ChallengeDataManager.surplusArrowCount;
			}else
			{
				arrowCount = GameConfig.challengeArrowCount;
			}

			RefreshRoundArrowCount();
		}
		RefreshArrowCount ();
	}

	public void RefreshArrowCount()
	{
		if (GameDataManager.gameMode == GameMode.challenge) {
			text.text = arrowCount.ToString ();
		} else {
			text.text = arrowCount + "/"+GameDataManager.GetGameLevData().arrowCount;
		}
	}

	// 刷新当前第几轮
	public void RefreshRoundArrowCount()
	{
		if (GameDataManager.gameMode == GameMode.challenge) {
			txtRoundArrowCount.text = "round " + curRoundArrowCount.ToString ();
		}
	}

}
