/*
 * Drives the mission panel. On start it makes sure the mission pool holds a batch, then builds one
 * item per pooled mission under the content grid and shows the completed count. When
 * ReOrderMissionItems is called for a cleared item, the other items get new indexes; once none
 * remain, a ticket is awarded and a new batch is generated after timed Invoke delays. Reward
 * effects run as coroutines and tweens, and the falling award images and their tweens sit in two
 * parallel lists that Update trims. The skip panel slides between local y 0 and the position
 * recorded in Start.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MissionUIManager : MonoBehaviour
{
    public GameObject contentMissions;
    public GameObject missionItem;
    public GameObject txtAllMissionFinished;
    public GameObject imgAwardModel;

    public Canvas cvsMission;
    public Text txtGold, txtTicket;
    public Image palPayForSkip, palMask, palMaskMission, palAdv;
    /// <summary>
    /// Index of the mission the skip panel acts on; ClickSkipYes reads it, but this class never
    /// assigns it.
    /// </summary>
    public int curIndex;
    public Button btnAdvForFlush;

    public TopUiManager topUiManager;
    public Text txtComplete;
    /// <summary>
    /// Skip panel's local position at start, the spot it slides back to when closed.
    /// </summary>
    private Vector3 posPalSkip;
    /// <summary>
    /// Falling award-image tweens, kept index-for-index with listImgAward so Update can remove a
    /// pair together.
    /// </summary>
    private List<Tween> listTween;
    private List<GameObject> listImgAward;
    /// <summary>
    /// Pool list from MissionDataManager: its count sets how many items are built, and its entries
    /// are passed to GetBitmapMission.
    /// </summary>
    private List<int> curMissionsPool;

    // Use this for initialization
    void Start() {
        UIBaseManager.UiInit();
        // Recorded before any slide, so ClickSkipYes and ClickSkipNo can return the panel here.
        posPalSkip = palPayForSkip.transform.localPosition;

        listTween = new List<Tween>();
        listImgAward = new List<GameObject>();
        curMissionsPool = MissionDataManager.GetCurMissionsPool();
        // An empty pool at start means no batch exists yet, so one is generated and the pool is
        // read again before items are built.
        if(curMissionsPool.Count==0)
        {
            MissionDataManager.GenerateBatchMission();
            curMissionsPool = MissionDataManager.GetCurMissionsPool();
        }
        LoadMissionItems();
    }

    void Update() {
        // Escape returns before the cleanup loop, so trimming waits until the next frame.
        if (Input.GetKeyDown(KeyCode.Escape)) {           
            UIBaseManager.EspaseProc();
            return;
        }

        // i only advances when nothing is removed, because RemoveAt shifts the next pair into slot
        // i. Both lists are trimmed at the same index to keep them paired.
        for (int i = 0; i < listTween.Count;) {
            if (listTween[i].target == null) {
                Destroy(listImgAward[i]);
                listTween.RemoveAt(i);
                listImgAward.RemoveAt(i);
            } else {
                i++;
            }
        }
    }

    private void LoadMissionItems()
    {
        // With an empty pool only the all-finished text shows, and the build loop below creates no
        // items.
        if (curMissionsPool.Count == 0)
        {
            txtAllMissionFinished.SetActive(true);
        }
        else
        {
            txtAllMissionFinished.SetActive(false);
        }
        palAdv.gameObject.SetActive(MissionDataManager.CanReflushMission());

        // Destroy is deferred until the end of the frame, so childCount does not drop while this
        // loop walks the old items.
        for (int i=0;i< contentMissions.transform.childCount; ++i)
        {
            GameObject childItem = contentMissions.transform.GetChild(i).gameObject;

            Destroy(childItem);
        }

        // Each new item gets its position in the pool as its mission index, and SetMissionIdx runs
        // before SetItemContent.
        for(int i=0;i< curMissionsPool.Count; ++i)
        {
            GameObject newMissionItem = Instantiate(missionItem);
            newMissionItem.transform.SetParent(contentMissions.transform, false);
            MissionItemManager itemManager = newMissionItem.GetComponent<MissionItemManager>();
            itemManager.SetMissionIdx(i);
            itemManager.SetItemContent();
        }

        RefreshCompleteCount();
    }

    private void RefreshCompleteCount()
    {
        int totalCount = MissionDataManager.GetMissionCount();
        // Example: 10 missions with 4 uncompleted gives 6, shown as "6/10".
        int curFinishCount = totalCount - MissionDataManager.GetUncompleteMissionCount();
        txtComplete.text = curFinishCount.ToString() + "/" + totalCount.ToString();
    }

    /// <summary>
    /// Renumbers every child except the one at index into a packed 0-based order. With three items
    /// and index 1, the children at 0 and 2 become 0 and 1. The cleared child is still in the
    /// hierarchy, so it is skipped rather than counted. If no other child exists, newIndex stays 0
    /// and the batch-end ticket award is scheduled half a second later.
    /// </summary>
    public void ReOrderMissionItems(int index)
    {
        int newIndex = 0;
        for (int i=0;i< contentMissions.transform.childCount; ++i)
        {
            if (index != i)
            {
                GameObject childItem = contentMissions.transform.GetChild(i).gameObject;
                MissionItemManager itemManager = childItem.GetComponent<MissionItemManager>();
                itemManager.SetMissionIdx(newIndex);
                ++newIndex;
            }
        }
        if (newIndex == 0)
            Invoke("AwardTicketBeforeMission", 0.5f);
    }

    /// <summary>
    /// Runs after the last item of a batch is cleared. It adds one ticket and raises its icon from
    /// the finish-award area, and 1.5 s later a fresh batch replaces the list, two seconds after
    /// the clear in total.
    /// </summary>
    void AwardTicketBeforeMission()
    {
        GameDataManager.ChangeTicket(1);
        txtTicket.text = GameDataManager.ticket.ToString();

        Vector3 initPos = transform.Find("txtFinishAward").Find("btmTicket").position;
        showAwardTicket(initPos);
        Invoke("GenerateNewMissionItems", 1.5f);
    }
    /// <summary>
    /// Same steps as ReflushMissionsCallback; only the label sent to tracking differs.
    /// </summary>
    void GenerateNewMissionItems()
    {
        MissionDataManager.GenerateBatchMission();
        curMissionsPool = MissionDataManager.GetCurMissionsPool();
        LoadMissionItems();
        UmengTrack.Track(UmengTrack.TRACK_ID.MissionsRound, 0, "finish_missions");
    }

    public void BackToMainMenu()
    {
        MusicManager.PlaySound("sound/UiButton");
        UIBaseManager.BackAndRemove();
    }

    /// <summary>
    /// Replaces the current batch with a new one and rebuilds all items. ViewAdvForReflushMissions
    /// calls it directly when the SDK is off.
    /// </summary>
    public void ReflushMissionsCallback()
    {
        MissionDataManager.GenerateBatchMission();
        curMissionsPool = MissionDataManager.GetCurMissionsPool();
        LoadMissionItems();
        UmengTrack.Track(UmengTrack.TRACK_ID.MissionsRound, 0, "vedio_reflush");
    }

    /// <summary>
    /// The text pops from a tenth of its size to full over 0.5 s, then fades out over 1.5 s. The
    /// coroutine destroys it after 2 s, the sequence's full length.
    /// </summary>
    public void ShowReceiveReward()
    {
        Text txtGetReward = ResourceManager.CreateUiObj("txtGetReward").GetComponent<Text>();
        txtGetReward.transform.SetParent(transform, false);

        Sequence seq = DOTween.Sequence();
        txtGetReward.gameObject.SetActive(true);
        txtGetReward.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Tween tweenScale = txtGetReward.transform.DOScale(1.0f, 0.5f).SetUpdate(true).SetEase(Ease.InOutBack);
        Tween tweenFade = txtGetReward.DOFade(0f, 1.5f).SetEase(Ease.InQuad);
        seq.Append(tweenScale);
        seq.Append(tweenFade);
        seq.SetAutoKill();
        StartCoroutine(DeletetReceiveReward(txtGetReward.gameObject));
    }

    IEnumerator DeletetReceiveReward(GameObject txtGetReward)
    {
        yield return new WaitForSeconds(2.0f);
        Destroy(txtGetReward);
    }

    /// <summary>
    /// If any pooled mission makes GetBitmapMission return true, the reward text is shown and no
    /// refresh happens. Otherwise the pool is refreshed directly when the SDK is off and through a
    /// video when the SDK is on and can show one. When the SDK is on but cannot show a video,
    /// nothing happens.
    /// </summary>
    public void ViewAdvForReflushMissions()
    {
        // This local shadows the field and is read fresh from MissionDataManager.
        List<int> curMissionsPool = MissionDataManager.GetCurMissionsPool();
        bool hasNotFinish = true;
        for (int i=0;i< curMissionsPool.Count; ++i)
        {
            if (MissionDataManager.GetBitmapMission(curMissionsPool[i]))
            {
                hasNotFinish = false;
                break;
            }
        }

        if (hasNotFinish)
        {
            if (!GameConfig.isUseSDK || GameSDKManager.s_instance.CanShowVideo())
            {
                if (GameConfig.isUseSDK)
                {
                    GameSDKManager.s_instance.ShowVideo(SDKEventType.viewAdvForReflushMissionPool, this);
                }
                else
                {
                    ReflushMissionsCallback();
                }
            }
        }
        else
        {
            ShowReceiveReward();
        }
    }

    /// <summary>
    /// Disabling the grid stops it from repositioning the remaining items while one is removed; it
    /// is turned back on 0.6 s later.
    /// </summary>
    public void UnEnableContentGrid()
    {
        contentMissions.GetComponent<GridLayoutGroup>().enabled = false;
        Invoke("EnableContentGrid", 0.6f);
    }

    void EnableContentGrid()
    {
        contentMissions.GetComponent<GridLayoutGroup>().enabled = true;
    }

    public void AwardGoldEvent(int index)
    {
        StartCoroutine(AwardGoldOneByOne(index));
    }

    /// <summary>
    /// Spawns 30 award images, one per frame, each falling to world y -10 over a random 0.3 to 0.8
    /// s. Gold is granted only after the last image is spawned, plus a ticket when the difficulty
    /// reaches minDiffAwardTicket.
    /// </summary>
    IEnumerator AwardGoldOneByOne(int index)
    {
        GameLevData missionData = MissionDataManager.GetCurMissionData(index);
        Vector3 ticketPos = contentMissions.transform.GetChild(index).Find("btmTicket").position;   // the item fades out within 0.5 s
        int awardImgCount = 30;
        // Integer division: a 1080-pixel-wide screen gives 530, so images start up to 530 units
        // either side of the model's position.
        float posXRange = Screen.width/2-10;
        for (int i = 0; i < awardImgCount; ++i)
        {
            GameObject imgAward = Instantiate(imgAwardModel);
            imgAward.transform.SetParent(cvsMission.transform, false);

            //修正初始位置
            float initPosX = Random.Range(-posXRange, posXRange);
            imgAward.transform.position += new Vector3(initPosX, 0, 0);

            float time = Random.Range(0.3f, 0.8f);
            Tween tween = imgAward.GetComponent<Image>().rectTransform.DOMoveY(-10, time).SetEase(Ease.Linear);
            tween.OnComplete(Compelete);

            // Both lists receive their entry together so Update can match them by index.
            listTween.Add(tween);
            listImgAward.Add(imgAward);

            yield return null;
        }

        //奖励
        int awardGold = GameLevTargetManager.BalanceMissionReward(missionData.degreeOfDifficulty);
        GameDataManager.ChangeGold(awardGold);
        if (missionData.degreeOfDifficulty >= GameConfig.minDiffAwardTicket)
        {
            GameDataManager.ChangeTicket(1);
            showAwardTicket(ticketPos);
        }
        txtGold.text = GameDataManager.gold.ToString();
        txtTicket.text = GameDataManager.ticket.ToString();
    }

    public void showAwardTicket(Vector3 initPos)
    {
        StartCoroutine(ShowAwardTicketProcess(initPos));
    }

    private IEnumerator ShowAwardTicketProcess(Vector3 initPos)
    {
        // Waits one frame before creating the rising ticket icon, which is destroyed 1.5 s later.
        yield return null;
        Image btmTicket = UIBaseManager.ImageArrMoveUp("btmTicket", transform, 50f, true, initPos);
        StartCoroutine(RemoveGmoAndGotoLoadingDelay(btmTicket.gameObject, 1.5f));
    }

    IEnumerator RemoveGmoAndGotoLoadingDelay(GameObject gameObject, float delaytime)
    {
        yield return new WaitForSeconds(delaytime);
        Destroy(gameObject);
    }

    /// <summary>
    /// Tween completion callback that only logs; the images themselves are removed in Update.
    /// </summary>
    void Compelete()
    {
        Debug.Log("tween compelete");
    }

    /// <summary>
    /// Slides the skip panel to local y 0 with an overshoot and shows the mask behind it.
    /// </summary>
    public void ShowSkipPal()
    {
        palPayForSkip.gameObject.SetActive(true);
        palPayForSkip.rectTransform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutBack);
        palMaskMission.gameObject.SetActive(true);
    }

    public void ClickSkipYes()
    {
        // ChangeGold returns whether the deduction went through. When it does not, the coin shop
        // opens instead and the panel stays up.
        if (GameDataManager.ChangeGold(-GameConfig.skipGoldNeed))
        {
            MusicManager.PlaySound("sound/UiButton");

            GameLevData curMission = MissionDataManager.GetCurMissionData(curIndex);
            //回传数据
            MissionDataManager.FinishOneMission(curMission.id);
            // Renumbering runs before the mission leaves the pool and before the item is deleted,
            // because ReOrderMissionItems skips the cleared child by its current index.
            ReOrderMissionItems(curIndex);
            MissionDataManager.RemoveMissionAfterAward(curIndex);
            RefreshCompleteCount();
            UnEnableContentGrid();
            txtGold.text = GameDataManager.gold.ToString();

            // The child at curIndex is still the skipped item, since renumbering does not move
            // children in the hierarchy.
            GameObject curMissionItem = contentMissions.transform.GetChild(curIndex).gameObject;
            curMissionItem.GetComponent<MissionItemManager>().DeleteAfterFadeOut();

            palPayForSkip.rectTransform.DOLocalMoveY(posPalSkip.y, 0.5f).SetEase (Ease.InBack);
            palMaskMission.gameObject.SetActive(false);

            //Umeng统计
            UmengTrack.Track(UmengTrack.TRACK_ID.Missions, 0, "skip", curMission.umengID);
        }
        else
        {
            topUiManager.ClickCoinShop();
        }
    }

    public void ClickSkipNo()
    {
        MusicManager.PlaySound("sound/UiButton");

        palPayForSkip.rectTransform.DOLocalMoveY(posPalSkip.y, 0.5f).SetEase(Ease.InBack);
        palMaskMission.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the three selection overlays of a button; CancleSelectButton turns the same three
    /// off.
    /// </summary>
    void SelectButton(Button btn)
    {
        btn.transform.Find("imgSelect").gameObject.SetActive(true);
        btn.transform.Find("imgNameSelect").gameObject.SetActive(true);
        btn.transform.Find("imgMarkSelect").gameObject.SetActive(true);
    }

    void CancleSelectButton(Button btn)
    {
        btn.transform.Find("imgSelect").gameObject.SetActive(false);
        btn.transform.Find("imgNameSelect").gameObject.SetActive(false);
        btn.transform.Find("imgMarkSelect").gameObject.SetActive(false);
    }

    /// <summary>
    /// Swaps the refresh button's sprites for one set; ClickBtnReflushCancel restores the other
    /// set.
    /// </summary>
    public void ClickBtnReflushBegan()
    {
        UIBaseManager.ChangeBtnStatus(btnAdvForFlush, "UISprite/mission/archery_bottun_14b", "UISprite/mission/archery_txt_6b", "UISprite/MainMenu/archery_txt_5b");
    }

    public void ClickBtnReflushCancel()
    {
        UIBaseManager.ChangeBtnStatus(btnAdvForFlush, "UISprite/mission/archery_bottun_14", "UISprite/mission/archery_txt_6", "UISprite/MainMenu/archery_txt_5");
    }
}
