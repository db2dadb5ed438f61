// Stand-in for the maker's DsHttpsObject, the HTTPS client every CDnetworkMgr request is posted
// through. Here a post goes to the in-process stand-in game server (Stubs.GameServer), with no
// network; the reply reaches the delegate on a later frame. The service URL and keys are kept and
// never called. A failed request gets an empty reply and its error from getError(id).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class DsHttpsObject : MonoBehaviour
{
	public delegate void ResponseDelegate(int id, string resJson);

	public class HttpRequestError
	{
		public int reqStatusCode;
		public string msg;
	}

	public int TIME_OUT;

	private string _url;
	private string _serviceName;
	private string _daeriKey;
	private bool _checkApply;
	private string _testCheckKey;

	private int _lastId;
	private Dictionary<int, HttpRequestError> _errors = new Dictionary<int, HttpRequestError>();

	private static DsHttpsObject _instance;
	public static DsHttpsObject Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject container = new GameObject("DsHttpsObject");
				DontDestroyOnLoad(container);
				_instance = container.AddComponent<DsHttpsObject>();
			}
			return _instance;
		}
	}

	public void setDaeriService(string url, string serviceName, string daeriKey)
	{
		_url = url;
		_serviceName = serviceName;
		_daeriKey = daeriKey;
	}

	public void setCheckApply(bool checkApply)
	{
		_checkApply = checkApply;
	}

	public void setTestCheckKey(string key)
	{
		_testCheckKey = key;
	}

	public void post(string daeriFuncName, string reqData, ResponseDelegate responseDelegate)
	{
		_lastId++;
		StartCoroutine(answer(_lastId, daeriFuncName, reqData, responseDelegate));
	}

	IEnumerator answer(int id, string funcName, string reqData, ResponseDelegate responseDelegate)
	{
		yield return null;
		string resJson = null;
		if (string.IsNullOrEmpty(_url))
		{
			setError(id, 0, "no service set");
		}
		else
		{
			try
			{
				resJson = Stubs.GameServer.Answer(funcName, reqData);
				if (resJson == null) setError(id, 404, "Not Found: " + _serviceName + "/" + funcName);
			}
			catch (System.Exception e) when (e is JsonException || e is System.InvalidOperationException)
			{
				setError(id, 400, "Bad Request");
			}
		}
		if (responseDelegate != null)
		{
			responseDelegate(id, resJson ?? string.Empty);
		}
	}

	// The player quits: the game server's clock goes on to the end of the run.
	void OnApplicationQuit()
	{
		Stubs.GameServer.End();
	}

	private void setError(int id, int status, string msg)
	{
		HttpRequestError error = new HttpRequestError();
		error.reqStatusCode = status;
		error.msg = msg;
		_errors[id] = error;
	}

	public HttpRequestError getError(int id)
	{
		HttpRequestError error;
		if (!_errors.TryGetValue(id, out error))
		{
			error = new HttpRequestError();
			error.reqStatusCode = 200;
			error.msg = string.Empty;
		}
		return error;
	}
}
