using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene helpers: picture downloads, hand category names and the card flight from the dealer.
/// </summary>
public class Utility : Singleton<Utility>
{
    #region Private Data Members

    /// <summary>
    /// The hand categories the server names, from the weakest to the strongest.
    /// </summary>
    private static readonly string[] HandRanks =
    {
        "High Card",
        "Pair",
        "Two Pair",
        "Three of a Kind",
        "Straight",
        "Flush",
        "Full House",
        "Four of a Kind",
        "Straight Flush",
        "Royal Flush"
    };

    #endregion

    #region Public Methods

    /// <summary>
    /// Downloads a picture into image. When the download fails, useDefaultOnError puts the default
    /// profile picture in; otherwise the image keeps what it shows.
    /// </summary>
    public void DownloadImage(string url, Image image, bool useDefaultOnError)
    {
        StartCoroutine(DownloadImageRequest(url, image, useDefaultOnError));
    }

    /// <summary>
    /// The hand category named in the server's hand message, as shown under a winner; the message
    /// itself when it names none.
    /// </summary>
    public string GetHandRank(string message)
    {
        int index = GetHandRankIndex(message);
        return index < 0 ? message : HandRanks[index];
    }

    /// <summary>
    /// The strength meter's fill for a hand category, from 0.1 for a high card to 1 for a royal
    /// flush; 0 for a message that names none.
    /// </summary>
    public float GetHandRankStrengthMeterValue(string handRank)
    {
        int index = GetHandRankIndex(handRank);
        return (index + 1) / (float)HandRanks.Length;
    }

    /// <summary>
    /// Flies a transform from one position to another at the given speed (a flight lasts 1 / speed
    /// seconds), then calls onDone.
    /// </summary>
    public void DistributeCard(Transform card, Vector3 fromPos, Vector3 toPos, float speed, Action onDone)
    {
        StartCoroutine(MoveCard(card, fromPos, toPos, speed, onDone));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The index in HandRanks of the longest category name the message holds (so "Two Pair" is not
    /// read as "Pair"), or -1.
    /// </summary>
    private static int GetHandRankIndex(string message)
    {
        int found = -1;
        if (string.IsNullOrEmpty(message))
        {
            return found;
        }

        for (int i = 0; i < HandRanks.Length; i++)
        {
            if (message.IndexOf(HandRanks[i], StringComparison.OrdinalIgnoreCase) >= 0
                && (found < 0 || HandRanks[i].Length > HandRanks[found].Length))
            {
                found = i;
            }
        }
        return found;
    }

    private IEnumerator DownloadImageRequest(string url, Image image, bool useDefaultOnError)
    {
        WWW www = new WWW(url);
        yield return www;

        if (image == null)
        {
            yield break;
        }

        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            // The sprite covers the whole texture with its pivot at the bottom-left corner, as the
            // other picture downloads make it.
            image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
        }
        else if (useDefaultOnError)
        {
            image.sprite = UIManager.Instance.spDefaultProfileImage;
        }
    }

    private IEnumerator MoveCard(Transform card, Vector3 fromPos, Vector3 toPos, float speed, Action onDone)
    {
        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * speed;
            if (card == null)
            {
                yield break;
            }
            card.position = Vector3.Lerp(fromPos, toPos, t);
            yield return null;
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    #endregion
}
