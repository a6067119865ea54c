using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// One row of the friends ranking, with the children txtRank, txtName, txtResult and imgHead as in
/// the challenge ranking's rows.
/// </summary>
public class FacebookRankItem : MonoBehaviour
{
    // The place is zero-based, so 0 shows "1".
    public void SetRanking(int ranking)
    {
        transform.Find("txtRank").GetComponent<Text>().text = (ranking + 1).ToString();
    }

    public void SetName(string userName)
    {
        transform.Find("txtName").GetComponent<Text>().text = userName;
    }

    public void SetScore(int score)
    {
        transform.Find("txtResult").GetComponent<Text>().text = score.ToString();
    }

    public void downloadPicture(string url)
    {
        Image headImage = transform.Find("imgHead").GetComponent<Image>();
        StartCoroutine(GETTexture(url, headImage));
    }

    IEnumerator GETTexture(string picURL, Image headImage)
    {
        WWW wwwTexture = new WWW(picURL);
        yield return wwwTexture;
        // On error the image keeps its current sprite.
        if (wwwTexture.error != null)
        {
            Debug.Log("error :" + wwwTexture.error);
        }
        else
        {
            Texture2D tex = wwwTexture.texture;
            // The row can be destroyed while the download runs.
            if (tex == null || headImage == null)
            {
                Debug.Log("error : load head image failed");
                yield break;
            }
            // Uses the whole texture with a centered pivot.
            headImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }
}
