using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends commands to the game server: each one is POSTed as JSON to baseUrl + "cmd" through WWW,
/// polled by a coroutine on the host, and its answer is handed to the HandlerFactory on the next Update.
/// </summary>
public class NetworkManager
{
	public const string CmdPath = "cmd";
	private const float TimeOut = 10.0f;

	private static NetworkManager sInstance;

	private string mBaseUrl = string.Empty;
	private HandlerFactory mFactory;
	private MonoBehaviour mHost;
	private Queue<KeyValuePair<ProtocolMessage, string>> mAnswers = new Queue<KeyValuePair<ProtocolMessage, string>>();

	public static NetworkManager Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new NetworkManager();
			return sInstance;
		}
	}

	public bool InitOk { get; private set; }

	public void Init(string baseUrl, HandlerFactory factory, MonoBehaviour host)
	{
		mBaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
		mFactory = factory;
		mHost = host;
		mAnswers.Clear();
		InitOk = true;
	}

	// Hands the answers that came in since the last frame to their handlers.
	public void Update()
	{
		while (mAnswers.Count > 0)
		{
			KeyValuePair<ProtocolMessage, string> answer = mAnswers.Dequeue();
			mFactory.Handle(answer.Key, answer.Value);
		}
	}

	public bool Send(ProtocolMessage cmd)
	{
		if (!InitOk || cmd == null || mHost == null)
			return false;
		mHost.StartCoroutine(crSend(cmd));
		return true;
	}

	IEnumerator crSend(ProtocolMessage cmd)
	{
		string body = mFactory.Protocol.Encode(cmd);
		GameDebug.Log("Network", cmd.Type.ToString(), body);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW www = new WWW(mBaseUrl + CmdPath, Encoding.UTF8.GetBytes(body), headers);

		float timer = 0.0f;
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			if (timer > TimeOut)
			{
				GameDebug.Log("Network", cmd.Type.ToString(), "Time out");
				yield break;
			}
			timer += Time.deltaTime;
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			GameDebug.Log("Network", cmd.Type.ToString(), www.error);
			yield break;
		}

		mAnswers.Enqueue(new KeyValuePair<ProtocolMessage, string>(cmd, www.text));
	}
}
