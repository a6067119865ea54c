/*
 * Rebuilds a leaderboard each time the layer is enabled. Old rows under the content object are
 * destroyed, the SDK manager's rank list is sorted from highest to lowest score, and one prefab
 * row per user is created and filled in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class UserComparer : IComparer
{
    /// <summary>
    /// Subtracting x from y puts higher scores first; for scores 50 and 80, Compare(50, 80) returns
    /// 30, so 50 sorts after 80.
    /// </summary>
    public int Compare(object x, object y)
    {
        // sort by score
        return ((FacebookUserInfo)y).score - ((FacebookUserInfo)x).score;
    }
}

public class FacebookRankLayer : MonoBehaviour
{
    public GameObject itemPrefab;
    public GameObject content;

    void OnEnable()
    {
        foreach (var trans in content.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren also returns the content object's own transform, so it is
            // skipped to keep the container.
            if (trans != content.transform)
            {
                Destroy(trans.gameObject);
            }
        }

        var users = GameSDKManager.s_instance.GetFacebookRankList();
        // sort by score
        users.Sort(new UserComparer());
        for (int i = 0; i < users.Count; i++)
        {
            FacebookUserInfo info = (FacebookUserInfo)users[i];
            FacebookRankItem rank = Instantiate(itemPrefab).GetComponent<FacebookRankItem>();
            rank.transform.parent = content.transform;
            rank.transform.localPosition = Vector3.zero;
            rank.transform.localScale = Vector3.one;

            // The rank passed is the zero-based list index, so the top player gets 0.
            rank.SetRanking(i);
            rank.SetName(info.name);
            rank.SetScore(info.score);
            rank.downloadPicture(info.imageSource);
        }
    }

    public void CloseBtnCallback()
    {
        gameObject.SetActive(false);
    }
}

public class FacebookUserInfo
{
    public string id;
    public string name;
    public int score;
    public string imageSource;
}
