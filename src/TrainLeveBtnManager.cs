/*
 * Builds one training button per level from 1 to totalTrainLevel under this object. Levels up to
 * the unlocked level are unlocked, and unlocked levels with stars show a result icon picked by
 * star count.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainLeveBtnManager : MonoBehaviour {
    public GameObject buttonModel;
	// Use this for initialization
	void Start ()
    {
        //对数据初始化
        for (int i = 1; i <= GameDataManager.totalTrainLevel; ++i)
        {
            GameObject newButton = Instantiate(buttonModel);
            newButton.transform.SetParent(transform, false);
            TrainBtn script = newButton.transform.GetComponent<TrainBtn>();
            script.SetTrainLevel(i);

            if (i <= GameDataManager.GetUnlockTrainLev())
            {
                script.SetUnlock(true);
                int curStar = GameDataManager.GetTrainStar(i);
                if(curStar > 0)
                {
                    Image starImage = script.transform.Find("imgResult").GetComponent<Image>();
                    starImage.gameObject.SetActive(true);
                    // Three stars give icon 13, two give 14 and one gives 15.
                    int spriteIdx = 13+(3- curStar);
                    string resString = "UISprite/Game/archery_icon_" + spriteIdx;
                    starImage.overrideSprite = Resources.Load(resString, typeof(Sprite)) as Sprite;
                }
            }
            else
            {
                script.SetUnlock(false);
            }
        }
    }
}
