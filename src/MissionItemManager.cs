/*
 * Drives one row of the mission list for the mission at index, which SetMissionIdx must set before
 * SetItemContent or any button handler runs. SetItemContent fills in the target text, gold reward,
 * ticket icon, title and the finished/start/skip buttons from MissionDataManager. Starting the
 * mission records the index and loads the Loading scene. Claiming the reward tells the
 * MissionUIManager, removes the mission data, then fades the row out and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;

/// <summary>
/// 挑战关卡的组件脚本
/// </summary>
public class MissionItemManager : MonoBehaviour {

	//所属UI管理器
	public MissionUIManager missionUIManager;
	//记录此组件对应的关卡的index
	private int index;
	
	/// <summary>
	/// Guards RemoveAfterAward so the reward is claimed only once while the fade-out is still
	/// running.
	/// </summary>
	private bool isDeleting;

	// Use this for initialization
	void Start () {
		//挑战关卡的UI管理器
		missionUIManager = GameObject.Find ("MissionUiController").GetComponent<MissionUIManager>();
	}

    public void delete()
    {
        Destroy(gameObject);
	}

    public void DeleteAfterFadeOut()
    {
        Tween twFadeOut = GetComponent<Image>().DOFade(0f, 0.5f);
        twFadeOut.SetEase(Ease.Linear);
        // Only the root Image's fade destroys the object. Children fade over the same 0.5 s, and
        // GetComponentsInChildren also returns the root Image, so it gets a second fade too.
        twFadeOut.OnComplete(delete);

        Image[] images = GetComponentsInChildren<Image>();
        for (int i = 0; i< images.Length ; i++)
        {
            Tween twFadeOutImage = images[i].DOFade(0f, 0.5f);
            twFadeOutImage.SetEase(Ease.Linear);
        }
        Text[] txts = GetComponentsInChildren<Text>();
        for (int i = 0;i< txts.Length ;i++)
        {
           txts[i].DOFade(0f, 0.5f).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// 设置关卡index
    /// </summary>
    /// <param name="missionIdx"></param>
    public void SetMissionIdx(int missionIdx)
    {
        this.index = missionIdx;
    }

	public void CheckFinish(bool isFinish){
		GameObject btnFinish = transform.Find ("btnFinish").gameObject;
		GameObject btnStart = transform.Find ("btnStart").gameObject;
		GameObject btnSkip = transform.Find ("btnSkip").gameObject;
		
		btnFinish.SetActive (isFinish);
		btnStart.SetActive (!isFinish);
		btnSkip.SetActive (!isFinish);
		
		// Skip is also made non-interactable when finished, not only hidden.
		btnSkip.GetComponent<Button>().interactable = !isFinish;
	}
	
	/// <summary>
	/// 设置组件的内容.
	/// </summary>
	public void SetItemContent(){
		
		//设定难度
		GameLevData mData = MissionDataManager.GetCurMissionData (index);
		
		//设置描述题目
		Text txtTarget = transform.Find ("txtTarget").GetComponent<Text> ();
		
		StringBuilder stb = new StringBuilder();
		// Targets are joined with newlines and no trailing one; two targets give "A\nB".
		for (int i=0;i < mData.gameTargetList.Count;i++){
			if(i!=0){
				stb.Append("\n");
			}
			
			stb.Append(GameLevTargetManager.GetTargetDescForMission(mData.gameTargetList[i]));
		}
		
		txtTarget.text = stb.ToString();
		
		
		//设定奖励金钱
		Text txtGold = transform.Find ("txtGold").GetComponent<Text> ();
		
		// The gold reward is worked out from the mission's difficulty.
		int tGold = GameLevTargetManager.BalanceMissionReward(mData.degreeOfDifficulty);
		
		txtGold.text = "x " + tGold;

		//设定入场券的显示
		Image imgTicket = transform.Find ("btmTicket").GetComponent<Image> ();
		// The ticket icon shows only when difficulty is at least GameConfig.minDiffAwardTicket.
		if(mData.degreeOfDifficulty >= GameConfig.minDiffAwardTicket){
			imgTicket.gameObject.SetActive(true);
		}else{
			imgTicket.gameObject.SetActive(false);
		}
		
		//设定标题
		Text txtTitle = transform.Find ("txtMissionIdx").GetComponent<Text> ();
		
		// index is zero-based and the title one-based: index 2 gives "MISSION3".
		int curStageIdx = index+1;	
		txtTitle.text = "MISSION"+curStageIdx;
		
		// The finished state is looked up by mission id, not by list index.
		CheckFinish (MissionDataManager.GetBitmapMission(mData.id));
	}
	
	//开始关卡游戏
	public void GotoGameCallBack(){
		
		MusicManager.PlaySound ("sound/UiButton");
		
		// curIndex is set and targets are reset before the Loading scene; with mission mode set,
		// LoadingManager then opens MissionMap.
		MissionDataManager.curIndex = index;
		
		GameLevTargetManager.ResetTargetData ();
		
		string sceneName = "Loading";
		
		SceneOperator.GotoScene(sceneName);
		
	}

	//从任务列表中移除挑战记录
	public void RemoveAfterAward(){
		if(!isDeleting){
		    // Tracking reads the mission at index before RemoveMissionAfterAward removes it.
		    UmengTrack.Track(UmengTrack.TRACK_ID.Missions, 0, "complete" , MissionDataManager.GetCurMissionData (index).umengID,0f,0f);
			// The award and reorder calls run before RemoveMissionAfterAward, while index still
			// points to this mission's data.
			isDeleting = true;
			//显示奖励事件
			missionUIManager.AwardGoldEvent(index); 
			//重新排序;
			missionUIManager.ReOrderMissionItems (index);
			//从已经挑战的列表中移除
			MissionDataManager.RemoveMissionAfterAward (index);
			//停止列表拖动滚动
			missionUIManager.UnEnableContentGrid();
			//触发删除动画
			DeleteAfterFadeOut();
		}
	}
	
	public void ClickSkipBtn(){

		MusicManager.PlaySound ("sound/UiButton");
		
		// The UI manager keeps this row's index so the skip panel acts on this mission.
		missionUIManager.curIndex = index;
		missionUIManager.ShowSkipPal ();
	}
}
