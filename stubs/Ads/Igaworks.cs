// Stand-in for the IGAWorks Unity plugin for Android (Common / LiveOps): session, user and push
// settings are taken and do nothing else; a notice popup's resources load at once and a popup
// shown is closed by the player (OnLiveOpsCancelPopupBtnClick on the next frame).
namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public delegate void onRequestPopupResource(bool isSuccess);
		public delegate void onLiveOpsCancelPopupBtnClick();
		public delegate void onLiveOpsPopupClick();

		public static onRequestPopupResource OnRequestPopupResource;
		public static onLiveOpsCancelPopupBtnClick OnLiveOpsCancelPopupBtnClick;
		public static onLiveOpsPopupClick OnLiveOpsPopupClick;

		private static string _shownPopup;

		public static void InitPlugin()
		{
		}

		public class AndroidNotificationPriority
		{
			public static int PRIORITY_HIGH = 1;
		}

		public class AndroidNotificationVisibility
		{
			public static int VISIBILITY_PUBLIC = 1;
		}

		public static class Common
		{
			public static void startApplication()
			{
			}

			public static void setUserId(string userId)
			{
			}

			public static void startSession()
			{
			}

			public static void endSession()
			{
			}
		}

		public static class LiveOps
		{
			public static void initialize()
			{
			}

			public static void setNotificationIconStyle(string smallIcon, string largeIcon, string iconbackground_argb)
			{
			}

			public static void setNotificationOption(int priority, int visibility)
			{
			}

			public static void setLiveOpsPopupEventListener()
			{
			}

			public static void enableService(bool enable)
			{
			}

			public static void resume()
			{
			}

			public static void requestPopupResource()
			{
				Stubs.Later.Run(() => {
					if (OnRequestPopupResource != null) OnRequestPopupResource(true);
				});
			}

			public static void showPopUp(string spaceKey)
			{
				if (spaceKey == null) return;
				_shownPopup = spaceKey;
				Stubs.Later.Run(() => {
					if (_shownPopup == null) return;
					_shownPopup = null;
					if (OnLiveOpsCancelPopupBtnClick != null) OnLiveOpsCancelPopupBtnClick();
				});
			}

			public static void destroyPopup()
			{
				_shownPopup = null;
			}

			public static void destroyAllPopups()
			{
				_shownPopup = null;
			}
		}
	}
}
