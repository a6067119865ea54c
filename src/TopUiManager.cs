/*
 * Keeps the top bar's gold and ticket labels in step with GameDataManager and shows the signed-in
 * player's name and avatar, preferring Google sign-in and falling back to Facebook. The avatar
 * texture and a loaded flag are static, so they carry over between instances. Once a picture is
 * downloaded, later refreshes build the sprite from it without a new request. It also opens and
 * closes the coin shop over a mask and hands navigation to UIBaseManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class TopUiManager : MonoBehaviour {
    public Text txtGold;
	public Button btnGold,btnTicket;
    public GameObject palCoinShop, palMask;
    public Text txtName;
    public Image imgHead;

    /// <summary>
    /// Coin shop's starting local position, recorded only when the panel is assigned.
    /// </summary>
    private Vector3 initCoinShopPos;
	// Use this for initialization
	void Start () {
        if (palCoinShop != null)
        {
            initCoinShopPos = palCoinShop.transform.localPosition;
        }

        ReflushGold();
        ReflushTicket();
        RefreshSelfInfo();
    }

    /// <summary>
    /// Shared by the Google and Facebook paths, so whichever picture downloads first is reused by
    /// both.
    /// </summary>
    static Texture2D headTexture = null;

    #region UILogic
    public void BackToMainMenu()
    {
        MusicManager.PlaySound("sound/UiButton");
        UIBaseManager.BackAndRemove();
    }

    public void ReflushGold()
    {
        // Reads the label found under the gold button, not the txtGold field.
        Text txtGold = btnGold.transform.Find("txtGold").gameObject.GetComponent<Text>();
        txtGold.text = GameDataManager.gold.ToString();
    }

    public void ReflushTicket()
    {
        Text txtTicket = btnTicket.transform.Find("txtTicket").gameObject.GetComponent<Text>();
        txtTicket.text = GameDataManager.ticket.ToString();
    }

    public void GotoEquipShop()
    {
        UIBaseManager.PushAndGoto("EquipShop");
    }

	public void GotoRechargeShop(){
		UIBaseManager.PushAndGoto ("RechargeShop");
	}

	public void ClickCoinShop()
    {
        MusicManager.PlaySound("sound/UiButton");
        palMask.SetActive(true);
        UIBaseManager.PushBorder("palCoins");
    }

    public void ClickCloseCoinShop()
    {
        MusicManager.PlaySound("sound/UiButton");

        palMask.SetActive(false);
        UIBaseManager.PopBorder();
    }

    /// <summary>
    /// Set once login reports the player info loaded; cleared when a refresh finds the player
    /// signed out of Google.
    /// </summary>
    static bool isLoadTexture = false;
    public void ClickGooglePlusEnd()
    {
        // Nothing to do when Google sign-in and info loading have both already happened.
        if (GameSDKManager.s_instance.isGoogleLogin && isLoadTexture)
        {
            return;
        }

        GameSDKManager.s_instance.BeginGGPLoginWithUsrInfoProc(this);
    }

    public void ClickFacebookEnd()
    {
            GameSDKManager.s_instance.BeginLoginWithUsrInfoProc(this);
    }

    public void RefreshSelfInfo()
    {
        RefreshGoogleSelfLB();
    }

    public void RefeshSelfWhenLoginSuc()
    {
        // Setting the flag first makes RefreshGoogleSelfLB show the name and picture instead of
        // starting login again.
        isLoadTexture = true;
        RefreshGoogleSelfLB();
    }

    /// <summary>
    /// Signed in but without info yet: login is started again with this bar passed in as the
    /// callback target. Signed out: the loaded flag is cleared so the next sign-in fetches the info
    /// again, and the Facebook player is shown if signed in there.
    /// </summary>
    void RefreshGoogleSelfLB()
    {
        if (GameSDKManager.s_instance.isGoogleLogin)
        {
            if (!isLoadTexture)
            {
                GameSDKManager.s_instance.BeginGGPLoginWithUsrInfoProc(this);
            }
            else
            {
                txtName.text = GameSDKManager.s_instance.selfGGPLB.name;
                if (headTexture != null)
                {
                    imgHead.sprite = Sprite.Create(headTexture, new Rect(0, 0, headTexture.width, headTexture.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    downloadPicture(GameSDKManager.s_instance.selfGGPLB.headUri, imgHead);
                }
            }
        }
        else
        {
            isLoadTexture = false;
            RefreshFBSelfLB();
        }
    }

    void RefreshFBSelfLB()
    {
        if (GameSDKManager.s_instance.GetFacebookLoginStatus())
        {
            txtName.text = GameSDKManager.s_instance.selfInfo.name;
            if (headTexture != null)
            {
                imgHead.sprite = Sprite.Create(headTexture, new Rect(0, 0, headTexture.width, headTexture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                downloadPicture(GameSDKManager.s_instance.selfInfo.imageSource, imgHead);
            }
        }
    }

    public void downloadPicture(string url, Image image)
    {
        StartCoroutine(GETTexture(url, image));
    }

    /// <summary>
    /// On error it only logs and the image keeps its sprite. On success the texture is cached in
    /// headTexture before the sprite is built from it.
    /// </summary>
    IEnumerator GETTexture(string picURL, Image image)
    {
        WWW wwwTexture = new WWW(picURL);
        yield return wwwTexture;
        if (wwwTexture.error != null)
        { 
            Debug.Log("error :" + wwwTexture.error);
        }
        else
        {
            headTexture = wwwTexture.texture;
            image.sprite = Sprite.Create(headTexture, new Rect(0, 0, headTexture.width, headTexture.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Updates the stored gold, then redraws the label from it.
    /// </summary>
    public void ChangeGold(int gold)
    {
        GameDataManager.ChangeGold(gold);
        ReflushGold();
    }
#endregion

}
