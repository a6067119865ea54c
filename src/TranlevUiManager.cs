/*
 * Level-select screen controller: it sets up the UI, hides the mask before handing Escape to
 * UIBaseManager, and routes the back and equip shop buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranlevUiManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        UIBaseManager.UiInit();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            palMask.gameObject.SetActive(false);
            UIBaseManager.EspaseProc();
        }
    }

    public Image palMask;
    public void ClickBackBtn()
    {
        MusicManager.PlaySound("sound/UiButton");
        UIBaseManager.BackAndRemove();
    }

    public void ClickEquipShopBtn()
    {
        UIBaseManager.PushAndGoto("EquipShop");
    }
}
