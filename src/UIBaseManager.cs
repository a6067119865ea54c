/*
 * Static UI helper that keeps two stacks: a history of screen names, walked by PushAndGoto and
 * BackAndRemove, and a stack of overlay panels (borders) that slide in and out with DOTween.
 * EspaseProc ties them together: a back press first closes the newest border, and only when none
 * is open does it step back a screen, leaving the game at the root. The other helpers swap button
 * sprites and spawn short-lived text or image objects that move or scale and then fade. UiInit
 * clears only the border stack; screen history is never cleared here.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine; 
using UnityEngine.UI;

public class UIBaseManager
{
    //当前ui的历史记录
    private static List<string> listUI = new List<string>();
    //当前界面蒙板的历史记录
    private static List<BorderInfo> listBorder= new List<BorderInfo>();


    //界面初始化
    public static void UiInit()
    {
        // The screen history in listUI keeps its entries; only the border stack is emptied.
        ResetBorderList();
    }

    //记录当前界面路径并进入新界面(prefabs name)
    public static void PushAndGoto(string uiName)
    {
        // The name is pushed before switching, so the newest entry is always the screen on show
        // and BackAndRemove can drop it and reopen the one below.
        listUI.Add(uiName);
        MusicManager.PlaySound("sound/UiButton");
        SceneOperator.GotoScene(uiName);
    }

    //记录当前界面路径并进入新界面(prefabs name)
    public static void PushAndGotoWithoutSound(string uiName)
    {
        listUI.Add(uiName);
        SceneOperator.GotoScene(uiName);
    }

    //跳到上个ui,清空记录
    public static void BackAndRemove()
    {
        // With zero or one entries there is no earlier screen, so back leaves the game: through
        // the SDK when GameConfig.isUseSDK is set, otherwise via Application.Quit.
        if (listUI.Count <= 1)   //已是最外层
        {
            if (GameConfig.isUseSDK)
            {
                GameSDKManager.s_instance.ExitGame();
            }
            else
            {
                Application.Quit();
            }
        }
        else
        {
            //跳到上一级
            listUI.RemoveAt(listUI.Count - 1);
            // Example: history [menu, shop] loses shop and reloads menu, which stays on the stack
            // as the current screen.
            SceneOperator.GotoScene(listUI[listUI.Count-1]);
        }
    }

    #region  ButtonStatus  
    //切换按钮状态
	public static void ChangeBtnStatus(Button btn,string pathBtn = "",string pathName = "",string pathBtm = "")
	{
        // A disabled button keeps its current look.
        if (!btn.interactable)
        {
            return;
        }

		// Each path is optional; an empty string leaves that image as it is, and overrideSprite
		// shows the loaded sprite without changing the Image's own sprite field.
		if (pathBtn != string.Empty)
		{
			Image image = btn.transform.GetComponent<Image>();
        	image.overrideSprite = Resources.Load(pathBtn, typeof(Sprite)) as Sprite;
		}

		if (pathName != string.Empty)
		{
			// Child images are looked up by the fixed names imgName and imgBtm under the button.
			Image imgName = btn.transform.Find("imgName").GetComponent<Image>();
			if (imgName != null)
			{
 		       	imgName.overrideSprite = Resources.Load(pathName, typeof(Sprite)) as Sprite;
			}
		}

		if (pathBtm != string.Empty)
		{
			Image imgBtm = btn.transform.Find("imgBtm").GetComponent<Image>();
			if (imgBtm != null)
			{
 		       	imgBtm.overrideSprite = Resources.Load(pathBtm, typeof(Sprite)) as Sprite;
			}
		}
    }
    #endregion  

    #region Border方案处理
    //刷新已经出现的蒙板队列
    public static void ResetBorderList()
    {
        listBorder.Clear();
    }

    //入栈蒙板
    public static void PushBorder(string borderName)
    {
        // The panel's starting local y is saved so PopBorder can slide it back to exactly where it
        // was.
        BorderInfo info = new BorderInfo();
        info.name = borderName;

        // GameObject.Find searches active objects by name, so the border must be active and its
        // name unique in the scene.
        Image imgBorder = GameObject.Find(info.name).GetComponent<Image>();
        info.initPosY = imgBorder.transform.localPosition.y;

        listBorder.Add(info);
        PushBorderPos(imgBorder);
    }

    //出栈蒙板
    public static void PopBorder()
    {
        // Borders close last-in, first-out; the list must be non-empty here, which EspaseProc and
        // EspaseToQuitProc check before calling.
        BorderInfo info = listBorder[listBorder.Count-1];

        Image imgBorder = GameObject.Find(info.name).GetComponent<Image>();
        PopBorderPos(imgBorder, info.initPosY);

        listBorder.RemoveAt(listBorder.Count-1);
    }

    //蒙板位置控制
    static void PushBorderPos(Image border)
    {
        // Slides the panel to local y 0 in 0.5 s; OutBack overshoots slightly, then settles.
        var tween = border.rectTransform.DOLocalMoveY(0f, 0.5f).
                     SetEase(Ease.OutBack);
        // Independent update lets the tween run even when Time.timeScale is 0, as on a paused
        // game.
        tween.SetUpdate(true);    
    }

    static void PopBorderPos(Image border,float posY)
    {
        // Reverse of PushBorderPos: InBack pulls back slightly before moving to the saved y.
        var tween = border.rectTransform.DOLocalMoveY(posY, 0.5f).
                     SetEase(Ease.InBack);
        tween.SetUpdate(true);    
    }

    //espase
    public static void EspaseProc()
    {
        MusicManager.PlaySound("sound/UiButton");

        // An open border is closed before any screen change, so one back press undoes only the top
        // layer.
        if (listBorder.Count > 0)
        {
            PopBorder();
        }
        else
        {
            BackAndRemove();
        }
    }

    //espase
    public static void EspaseToQuitProc()
    {
        // Same steps as EspaseProc.
        MusicManager.PlaySound("sound/UiButton");

        if (listBorder.Count > 0)
        {
            PopBorder();
        }
        else
        {
            BackAndRemove();
        }
    }

    #endregion

    #region  text animate  
    public static Text TextFadeIn(string textName, Transform transform,string strContent = "")
    {
        // A new object is created from the named prefab; SetParent with false keeps its local
        // position, rotation and scale relative to the new parent.
        Text resultText = ResourceManager.CreateUiObj(textName).GetComponent<Text>();
        resultText.transform.SetParent(transform,false);

        // An empty string keeps the prefab's own text.
        if (strContent != string.Empty)
        {
            resultText.text = strContent;
        }

        Sequence sequence = DOTween.Sequence();

        resultText.gameObject.SetActive(true);
        // Timeline: grow from 0.1 to full scale in 0.5 s, then fade to 0 alpha over 1.5 s, so the
        // text is gone about 2 s after the call.
        resultText.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        var scale = resultText.transform.DOScale(1f,0.5f).
                    SetEase(Ease.InOutBack);
        scale.SetUpdate(true);    

        var fade = resultText.DOFade(0f, 1.5f).
                   SetEase(Ease.InQuad);

        sequence.Append(scale);
        sequence.Append(fade);
        // Auto-kill frees the sequence when it ends; nothing here destroys the text object, which
        // stays faded out.
        sequence.SetAutoKill();

        return resultText;
        
    }

    public static Text TextMoveUp(string textName, Transform transform, float moveDist,string strContent = "")
    {
        Text resultText = ResourceManager.CreateUiObj(textName).GetComponent<Text>();
        resultText.transform.SetParent(transform,false);

        if (strContent != string.Empty)
        {
            resultText.text = strContent;
        }

        Sequence sequence = DOTween.Sequence();

        resultText.gameObject.SetActive(true);
        // The target is the absolute local y moveDist, not an offset; the move takes 0.5 s and the
        // fade 1 s after it.
        var posY = resultText.transform.DOLocalMoveY(moveDist, 0.5f).
                    SetEase(Ease.Linear);
        posY.SetUpdate(true);    


        var fade = resultText.DOFade(0f, 1f).
                    SetEase(Ease.InQuad);

        sequence.Append(posY);
        sequence.Append(fade);
        sequence.SetAutoKill();

        return resultText;
    }

    public static Text TextArrMoveUp(string textName, Transform transform, float moveDist,
        string strContent = "", bool isUseInitPos = false, Vector3 initPos = new Vector3())
    {
        Text resultText = ResourceManager.CreateUiObj(textName).GetComponent<Text>();
        resultText.transform.SetParent(transform,false);

        if (strContent != string.Empty)
        {
            resultText.text = strContent;
        }

        Sequence sequence = DOTween.Sequence();

        resultText.gameObject.SetActive(true);

        // initPos is a world position, set after parenting and before the move target is measured.
        if (isUseInitPos)
        {
            resultText.transform.position = initPos;
        }

        // Unlike TextMoveUp the target is relative: local y 20 with moveDist 50 tweens to 70 in
        // 0.5 s.
        var posY = resultText.transform.DOLocalMoveY(resultText.transform.localPosition.y + moveDist, 0.5f).
                    SetEase(Ease.Linear);
        posY.SetUpdate(true);    
        sequence.Append(posY);


        // GetComponentsInChildren includes the root itself, so the main text and every child Image
        // and Text fade together.
        Image[] arrImages = resultText.transform.GetComponentsInChildren<Image>();
        for (int i = 0; i < arrImages.Length; ++i)
        {
            var fade = arrImages[i].DOFade(0f, 1f).
                       SetEase(Ease.Linear);
            fade.SetUpdate(true);    
            // Every fade is inserted at 1 s, leaving a 0.5 s hold after the 0.5 s move; all fades
            // end at 2 s.
            sequence.Insert(1f,fade);
        }

        Text[] arrText = resultText.transform.GetComponentsInChildren<Text>();
        for (int i = 0; i < arrText.Length; ++i)
        {
            var fade = arrText[i].DOFade(0f, 1f).
                       SetEase(Ease.Linear);
            fade.SetUpdate(true);    
            sequence.Insert(1f,fade);
        }

        sequence.SetAutoKill();

        return resultText;
    }

    /// <summary>
    /// Same flow and timing as TextArrMoveUp, but the prefab root must carry an Image and there is
    /// no text to set.
    /// </summary>
    public static Image ImageArrMoveUp(string textName, Transform transform, float moveDist,
         bool isUseInitPos = false, Vector3 initPos = new Vector3())
    {
        Image resultImage = ResourceManager.CreateUiObj(textName).GetComponent<Image>();
        resultImage.transform.SetParent(transform,false);


        Sequence sequence = DOTween.Sequence();

        resultImage.gameObject.SetActive(true);

        if (isUseInitPos)
        {
            resultImage.transform.position = initPos;
        }

        var posY = resultImage.transform.DOLocalMoveY(resultImage.transform.localPosition.y + moveDist, 0.5f).
                    SetEase(Ease.Linear);
        posY.SetUpdate(true);    
        sequence.Append(posY);


        // Fading Texts as well as Images also hides any labels placed on the image.
        Image[] arrImages = resultImage.transform.GetComponentsInChildren<Image>();
        for (int i = 0; i < arrImages.Length; ++i)
        {
            var fade = arrImages[i].DOFade(0f, 1f).
                       SetEase(Ease.Linear);
            fade.SetUpdate(true);    
            sequence.Insert(1f,fade);
        }

        Text[] arrText = resultImage.transform.GetComponentsInChildren<Text>();
        for (int i = 0; i < arrText.Length; ++i)
        {
            var fade = arrText[i].DOFade(0f, 1f).
                       SetEase(Ease.Linear);
            fade.SetUpdate(true);    
            sequence.Insert(1f,fade);
        }

        sequence.SetAutoKill();

        return resultImage;
    }

    #endregion
}
