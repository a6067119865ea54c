/*
 * One level button in the training list. It shows its level number, hides its lock image and
 * becomes clickable when unlocked, and on click records its level as the current one, resets the
 * target data and loads the loading scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainBtn : MonoBehaviour {

    int trainLevel;
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void delete()
    {
        Destroy(gameObject);
    }

    public void SetTrainLevel(int level)
    {
        trainLevel = level;

        Text txtLevel = transform.Find("txtLevel").gameObject.GetComponent<Text>();
        txtLevel.text = level.ToString();
    }

    /**
     *  设置解锁状态
     */
    public void SetUnlock(bool isUnlock)
    {
        GameObject img = transform.Find("imgLock").gameObject;
        img.SetActive(!isUnlock);

        // A locked button cannot be clicked, so ClickBtn only runs for unlocked levels.
        GetComponent<Button>().interactable = isUnlock;
    }

    public void ClickBtn()
    {
        MusicManager.PlaySound("sound/UiButton");

        GameDataManager.curTrainLevel = trainLevel;
        GameLevTargetManager.ResetTargetData();
       
        string sceneName = "loading";
        SceneOperator.GotoScene(sceneName);
    }
}
