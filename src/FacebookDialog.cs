/*
 * Panel whose buttons pass like and share requests to the shared SDK manager; enabling it asks for
 * friends' scores, and the rank button hides this panel and shows the ranking layer.
 */
using UnityEngine;

public class FacebookDialog : MonoBehaviour
{
    public GameObject facebookRankingLayer;

    void OnEnable()
    {
        GameSDKManager.s_instance.FacebookGetFriendsScore();
    }

    public void LikeBtnCallback()
    {
        GameSDKManager.s_instance.FacebookLike();
    }

    public void ShareBtnCallback()
    {
        GameSDKManager.s_instance.FacebookShare();
    }

    public void RankBtnCallback()
    {
        facebookRankingLayer.SetActive(true);
        gameObject.SetActive(false);
    }

    public void CloseBtnCallback()
    {
        gameObject.SetActive(false);
    }
}
