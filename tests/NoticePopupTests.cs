using UnityEngine;
using Xunit;

public class NoticePopupTests
{
	[Fact]
	public void TappingOkRunsTheCloseCallbackOnceAndClosesThePopup()
	{
		Engine.Reset();
		GameObject popup = new GameObject("noticePopup");
		noticePopup notice = popup.AddComponent<noticePopup>();
		notice.notiPopup = popup;
		GameObject ok = new GameObject("okBtn");
		ok.transform.parent = popup.transform;
		// The prefab wires the OK button to noticePopup.okBtn.
		ok.AddComponent<UIButton>().onClick.Add(new EventDelegate(notice, "okBtn"));
		int closed = 0;
		notice.setDelegate(() => closed++);

		Commands.Run("tap /noticePopup/okBtn");

		Assert.Equal(1, closed);
		Assert.Null(GameObject.Find("noticePopup"));
	}
}
