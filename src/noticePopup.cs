/*
 * okBtn runs the callback from setDelegate at most once, clears it, then destroys notiPopup.
 */
using UnityEngine;

public class noticePopup : MonoBehaviour {

	public delegate void noticePopupClosed();

	public UnityEngine.GameObject notiPopup;
	public noticePopupClosed _delegate;

	public void setDelegate(noticePopupClosed dele)
	{
		_delegate = dele;
	}

	public void okBtn()
	{	
		if(_delegate != null)
		{
			_delegate();
			_delegate = null;
		}
		Destroy(notiPopup);
	}
}
