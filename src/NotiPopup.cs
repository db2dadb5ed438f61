using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The maker's plugin popup (the samples' counterpart of noticePopup): the prefab
/// "prefab/popup/NotiPopup" with a title and a message Text and an OK button. OK runs onClose once
/// and closes the popup.
/// </summary>
public class NotiPopup : MonoBehaviour
{
	public delegate void OnClose();

	private OnClose _onClose;

	public static GameObject create(string title, string msg, OnClose onClose)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("prefab/popup/NotiPopup"));
		popup.transform.Find("title").GetComponent<Text>().text = title;
		popup.transform.Find("msg").GetComponent<Text>().text = msg;

		NotiPopup notiPopup = popup.GetComponent<NotiPopup>();
		notiPopup._onClose = onClose;
		popup.transform.Find("btnOk").GetComponent<Button>().onClick.AddListener(notiPopup.okBtn);
		return popup;
	}

	public void okBtn()
	{
		if (_onClose != null)
		{
			_onClose();
			_onClose = null;
		}
		Destroy(gameObject);
	}
}
