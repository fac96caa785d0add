using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card on the table or in a seat. A card is named rank then suit: ranks 2-9, T, J, Q, K, A and
/// suits S, H, D, C ("QS", "TD"). Faces come from PokerAPIManager's suit lists, each holding the 13
/// sprites of its suit from 2 up to the ace; the back is its cardBackSprite.
/// </summary>
public class PokerCard : MonoBehaviour
{
    #region Public Data Members

    public Image imgCard;

    /// <summary>
    /// The card shown face up, or empty while the back shows. Winning cards are matched by it.
    /// </summary>
    public string currentCard;

    #endregion

    #region Private Data Members

    private const string Ranks = "23456789TJQKA";

    /// <summary>
    /// Each half of the flip (closing, then opening on the face) takes this long, in seconds.
    /// </summary>
    private const float HalfFlipTime = 0.1f;

    private bool _isFlipping;
    private Vector3 _scaleBeforeFlip;

    #endregion

    #region Unity Callbacks

    private void OnDisable()
    {
        // A flip cut short by hiding the card leaves it at its own scale, face up.
        if (_isFlipping)
        {
            StopFlip();
            imgCard.sprite = GetCardSprite(currentCard);
        }
    }

    #endregion

    #region Public Methods

    public void DisplayCardWithoutAnimation(string card)
    {
        StopFlip();
        currentCard = card;
        imgCard.sprite = GetCardSprite(card);
    }

    /// <summary>
    /// Turns the card over: it narrows to nothing on its back, then widens again on its face. On a
    /// hidden card the face shows at once.
    /// </summary>
    public void PlayAnimation(string card)
    {
        StopFlip();
        currentCard = card;

        if (!gameObject.activeInHierarchy)
        {
            imgCard.sprite = GetCardSprite(card);
            return;
        }

        _scaleBeforeFlip = transform.localScale;
        _isFlipping = true;
        StartCoroutine("FlipCard", card);
    }

    /// <summary>
    /// Shows the back again and forgets the face.
    /// </summary>
    public void ResetImage()
    {
        StopFlip();
        currentCard = string.Empty;
        imgCard.sprite = PokerAPIManager.Instance.cardBackSprite;
    }

    #endregion

    #region Private Methods

    private IEnumerator FlipCard(string card)
    {
        Vector3 scale = _scaleBeforeFlip;

        imgCard.sprite = PokerAPIManager.Instance.cardBackSprite;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / HalfFlipTime;
            scale.x = Mathf.Lerp(_scaleBeforeFlip.x, 0, t);
            transform.localScale = scale;
            yield return null;
        }

        imgCard.sprite = GetCardSprite(card);
        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / HalfFlipTime;
            scale.x = Mathf.Lerp(0, _scaleBeforeFlip.x, t);
            transform.localScale = scale;
            yield return null;
        }

        transform.localScale = _scaleBeforeFlip;
        _isFlipping = false;
    }

    private void StopFlip()
    {
        if (_isFlipping)
        {
            StopCoroutine("FlipCard");
            transform.localScale = _scaleBeforeFlip;
            _isFlipping = false;
        }
    }

    /// <summary>
    /// The face of a card name, or the back for a name that is no card.
    /// </summary>
    private Sprite GetCardSprite(string card)
    {
        PokerAPIManager apiManager = PokerAPIManager.Instance;

        if (string.IsNullOrEmpty(card) || card.Length != 2)
        {
            Debug.LogWarning("Unknown card  : " + card);
            return apiManager.cardBackSprite;
        }

        int rank = Ranks.IndexOf(char.ToUpper(card[0]));
        List<Sprite> suit = null;
        switch (char.ToUpper(card[1]))
        {
            case 'S':
                suit = apiManager.spadesCardsList;
                break;
            case 'H':
                suit = apiManager.heartsCardsList;
                break;
            case 'D':
                suit = apiManager.diamondsCardsList;
                break;
            case 'C':
                suit = apiManager.clubsCardsList;
                break;
        }

        if (rank < 0 || suit == null || rank >= suit.Count)
        {
            Debug.LogWarning("Unknown card  : " + card);
            return apiManager.cardBackSprite;
        }

        return suit[rank];
    }

    #endregion
}
