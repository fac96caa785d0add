/*
 * One row of the tournament winners list, holding the rank, name, percentage and chip labels and
 * the player's picture, which it loads from a full or relative URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Networking;
using SimpleJSON;

public class TournamentWinnerObj : Singleton<TournamentWinnerObj>
{
    #region Public Data Members
    public Text txtRank, txtName, txtPercentage, txtChips;
    public Image imgPic;
    #endregion

    #region Unity Methods
    void OnEnable()
    {
    
    }

    void OnDisable()
    {

    }
    #endregion

    #region Api Methods
    public void DownloadProfileImage(string url)
    {
        // An empty URL leaves the current picture; a path without "http" is treated as relative
        // and prefixed with BaseUrl.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        if (!url.Contains("http"))
        {
            url = Constants.PokerAPI.BaseUrl + url;
        }
        Utility.Instance.DownloadImage(url, imgPic, true);
    }

    void GetProfileImageResponseReceived(WWW www = null)
    {
        if (www != null)
            LogError(www.url);

        // A missing response or texture falls back to UIManager's default image; otherwise the
        // whole texture becomes the sprite, pivoted at its bottom-left corner.
        Sprite spProfile = UIManager.Instance.spDefaultProfileImage;
        if (www != null && www.texture != null)
        {
            spProfile = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
        }
        imgPic.sprite = spProfile;
    }
    #endregion
}
