// Stand-in for the Google Analytics plugin for Unity (GAv4): takes the calls and does nothing else.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void LogScreen(string title)
	{
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
	}

	public void StartSession()
	{
	}

	public void StopSession()
	{
	}
}
