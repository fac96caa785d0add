/*
 * Shows a profile card, then opens itself through MyExtension. The card is filled either for the
 * logged-in player, from Constants.Player.PlayerInfo, or for another player, from values passed
 * in. Disabling the panel resets the photo to UIManager's default image and blanks every label, so
 * the next profile never briefly shows the previous one's data. The preview button toggles an
 * overlay image and relabels itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePanel : Singleton<ProfilePanel>
{

    #region Public Data Members
    public Image profilePhoto;
    public Text profileId;
    public Text profileName;
    public Text profileUserId;
    public Text profileMailId;
    public Text profileMobileNumber;
    public Text profileGender;

    public Button btnPreview;
    public Image imgPreviewScreen;
    #endregion

    #region Private Data Members
    private bool _isPreviewOpen;
    #endregion


    #region Setter/Getter Methods
    public bool IsPreviewOpen
    {
        get
        {
            return _isPreviewOpen;
        }
        set
        {
            _isPreviewOpen = value;
            imgPreviewScreen.gameObject.SetActive(_isPreviewOpen);
            btnPreview.GetComponentInChildren<Text>().text = "PREVIEW\n" + (_isPreviewOpen ? "OFF" : "ON");
        }
    }
    #endregion

    #region UnityMethods
    void OnEnable()
    {
        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);
        IsPreviewOpen = false;
    }

    void OnDisable()
    {
        profilePhoto.sprite = UIManager.Instance.spDefaultProfileImage;
        profileId.text = string.Empty;
        profileName.text = string.Empty;
        profileUserId.text = string.Empty;
        profileMailId.text = string.Empty;
        profileMobileNumber.text = string.Empty;
        profileGender.text = string.Empty;
    }
    #endregion


    #region Button Methods
    public void OnCloseButtonTap()
    {
        MyExtension.Close(this);
        SoundManager.Instance.PlayButtonSound();
    }

    public void imageset()
    {

    }

    /// <summary>
    /// Relies on the login having stored PlayerInfo. The photo URL is BaseUrl joined directly with
    /// the stored profilePic path, and the download is handed to Utility with profilePhoto as its
    /// target while the labels are set at once.
    /// </summary>
    public void OnProfileClicked()
    {
        
        MyExtension.Open(this);
        Debug.Log("profile " + Constants.Player.PlayerInfo.profilePic);
        Utility.Instance.DownloadImage(Constants.PokerAPI.BaseUrl + Constants.Player.PlayerInfo.profilePic, profilePhoto, false);
        Debug.Log("pic:- " + Constants.PokerAPI.BaseUrl + Constants.Player.PlayerInfo.profilePic);
        profileId.text = "Unique ID: \n" + Constants.Player.PlayerInfo.id;
        profileName.text = Constants.Player.PlayerInfo.firstname + " " + Constants.Player.PlayerInfo.lastname;
        profileUserId.text = "Username: " + Constants.Player.PlayerInfo.username;
        profileMailId.text = "Email: " + Constants.Player.PlayerInfo.email;
        profileMobileNumber.text = "Mobile: " + Constants.Player.PlayerInfo.mobile;
        profileGender.text = "Gender: " + Constants.Player.PlayerInfo.gender;
        
    }

    /// <summary>
    /// Unlike the own-profile view, the name is shown without a label and the sprite is used as
    /// given, with no download. The fields are filled before the panel opens.
    /// </summary>
    public void OtherProfileClick(string id, string name,string username, string email,
        string mobile, string gender, Sprite profilePic)
    {
        profilePhoto.sprite = profilePic;
        profileId.text = "Unique ID: \n" + id;
        profileName.text =name;
        profileUserId.text = "Username: " +username;
        profileMailId.text = "Email: " + email;
        profileMobileNumber.text = "Mobile: " + mobile;
        profileGender.text =  "Gender: " + gender;
        MyExtension.Open(this);
    }


    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }

    #endregion
}
