/*
 * Floating table message: on enable it drifts up, grows and fades, then destroys itself half a
 * second after its 5-second tweens end.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableMessageTextObject : MonoBehaviour {

	#region Data Members
	public Text txtMessage;
	#endregion

	#region Unity Methods
	void OnEnable()
	{
		Destroy(this.gameObject, 5.5f);
		iTween.MoveBy(this.gameObject, Vector2.up * 50f, 5f);
		iTween.ScaleTo(this.gameObject, Vector2.one * 1.25f, 5f);
		txtMessage.CrossFadeAlpha(0f, 4f, true);
	}

	void OnDisable()
	{

	}
	#endregion

}
