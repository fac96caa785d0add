/*
 * Plays the game's sound effects from one scene object that stores itself in the static Instance
 * field on Awake, so other code reaches it through SoundManager.Instance. Each effect has its own
 * AudioSource and is played with PlayOneShot, which lets repeated triggers overlap instead of
 * cutting each other off.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    AudioSource allin, raise, card, chip, check, fold, winner, roundComplete, timer, button, turnReceived;

    public AudioClip levelUp;

    public static SoundManager Instance;

    /// <summary>
    /// An Awake from a later SoundManager replaces this reference.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // Pressing Space plays the level-up sound, but only when running in the Windows editor.
        if (Input.GetKeyDown(KeyCode.Space) && Application.platform == RuntimePlatform.WindowsEditor)
        {
            PlayLevelUpSound();
        }
    }

    public void PlayLevelUpSound()
    {
        // Plays at the main camera's position through a temporary source, since levelUp is a bare
        // clip with no AudioSource of its own.
        AudioSource.PlayClipAtPoint(levelUp, Camera.main.transform.position);
    }

    public void PlayAllinSound()
    {
        allin.PlayOneShot(allin.clip);
    }

    public void PlayRaiseSound()
    {
        raise.PlayOneShot(raise.clip);
    }

    public void PlayCardSound()
    {
        card.PlayOneShot(card.clip);
    }

    public void PlayChipSound()
    {
        chip.PlayOneShot(chip.clip);
    }

    public void PlayCheckSound()
    {
        check.PlayOneShot(check.clip);
    }

    public void PlayFoldSound()
    {
        fold.PlayOneShot(fold.clip);
    }

    public void PlayWinSound()
    {
        winner.PlayOneShot(winner.clip);
    }  
    
    public void PlayRoundCompleteSound()
    {
        roundComplete.PlayOneShot(roundComplete.clip);
    } 
    
    public void PlayTimerSound()
    {
        timer.PlayOneShot(timer.clip);
    }

    public void PlayButtonSound()
    {
        button.PlayOneShot(button.clip);
    }  
    
    public void PlayTurnReceivedSound()
    {
        turnReceived.PlayOneShot(turnReceived.clip);
    }
}
