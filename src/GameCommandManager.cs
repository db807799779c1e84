using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

/// <summary>
/// Sends game commands to the server named by the settings registry: a POST of
/// {"command", "playerId", "context"} as JSON. The callback comes on a later frame with the result
/// read through Utils.FromServerJson, or with a failure status and an error text.
/// </summary>
public static class GameCommandManager
{
	public delegate void CommandCallback(object response, RequestResultType status, string error);

	/// <summary>
	/// Runs the requests' coroutines; made on first use.
	/// </summary>
	private class CommandRunner : MonoBehaviour
	{
	}

	private static CommandRunner _runner;

	/// <param name="unusedFlag">Both callers pass false; nothing here depends on it.</param>
	public static void RunGameCommand<T>(string command, object context, CommandCallback callback, bool unusedFlag, float timeOut)
	{
		if (_runner == null)
		{
			GameObject gameObject = new GameObject("GameCommandManager");
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			_runner = gameObject.AddComponent<CommandRunner>();
		}
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add("command", command);
		request.Add("playerId", ProgressionManager.Instance.PlayerProgression.playerId);
		request.Add("context", context);
		string body = JsonConvert.SerializeObject(request, new StringEnumConverter());
		_runner.StartCoroutine(Run<T>(body, callback, timeOut));
	}

	private static IEnumerator Run<T>(string body, CommandCallback callback, float timeOut)
	{
		string url = UpdateManager.GetLocalRegistry().ServerBootData.config.GameServerUrl;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(body), headers);
		DateTime deadline = DateTime.UtcNow.AddSeconds(timeOut);
		// Always at least one frame later than the call.
		do
		{
			yield return null;
		}
		while (!www.isDone && DateTime.UtcNow < deadline);
		if (!www.isDone)
		{
			callback(null, RequestResultType.Timeout, "The server did not answer in time.");
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			callback(null, RequestResultType.Error, ErrorText(www));
		}
		else
		{
			object result;
			try
			{
				result = Utils.FromServerJson<T>(www.text);
			}
			catch (JsonException e)
			{
				callback(null, RequestResultType.Error, e.Message);
				yield break;
			}
			callback(result, RequestResultType.Success, null);
		}
	}

	/// <summary>
	/// The server's {"error": text} when it sent one, else the transport's error.
	/// </summary>
	private static string ErrorText(WWW www)
	{
		try
		{
			Dictionary<string, string> answer = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);
			if (answer != null && answer.ContainsKey("error"))
			{
				return answer["error"];
			}
		}
		catch (JsonException)
		{
		}
		return www.error;
	}
}
