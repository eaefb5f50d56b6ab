using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using HexFit;

/// <summary>
/// Talks to the game's server at GameConsts.SERVER_URL. Callbacks come back on the main thread;
/// errorCode is 0 on success and -1 on any failure.
/// </summary>
public class HttpClient
{
	private static HttpClient s_instance;
	public static HttpClient instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new HttpClient();
			}
			return s_instance;
		}
	}

	System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

	/// <summary>
	/// Asks the server's api with the params in the query; data is its decoded JSON object.
	/// </summary>
	public async void Request(string api, Dictionary<string, object> param, Action<int, Dictionary<string, object>> callback)
	{
		UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance();
		Dictionary<string, object> data = null;
		try
		{
			string query = string.Join("&", param.Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
			data = MiniJSON.Json.Deserialize(await client.GetStringAsync(GameConsts.SERVER_URL + api + "?" + query)) as Dictionary<string, object>;
		}
		catch (Exception e)
		{
			Debug.Log("request " + api + " failed: " + e.Message);
		}
		dispatcher.Enqueue(() => callback(data == null ? -1 : 0, data));
	}

	/// <summary>
	/// Saves url (relative to the server, or absolute) as persistentDataPath/folder/fileName.
	/// </summary>
	public async void DownloadFile(string url, string folder, string fileName, Action<int, string> callback)
	{
		UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance();
		string path = Application.persistentDataPath + "/" + folder + fileName;
		int errorCode = 0;
		try
		{
			byte[] bytes = await client.GetByteArrayAsync(new Uri(new Uri(GameConsts.SERVER_URL), url));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, bytes);
		}
		catch (Exception e)
		{
			Debug.Log("download " + url + " failed: " + e.Message);
			errorCode = -1;
		}
		dispatcher.Enqueue(() => callback(errorCode, path));
	}
}
