using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.JSON;
using UnityEngine;

namespace PelviVex.Core.Chakravyuh
{
	/// <summary>
	/// Client of the game service's gate ("dwarpal"): fetches the app config. The answer is
	/// {"appConfig": {...}, "serverTime": unix seconds}.
	/// </summary>
	public class DwarpalClient
	{
		static DwarpalClient _Instance;

		const string APP_CONFIG_URL = "https://service.game.example/dwarpal/appConfig";

		public static DwarpalClient Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new DwarpalClient();
				}
				return _Instance;
			}
		}

		/// <summary>
		/// Calls onFetched on the main thread with the downloaded config and the server's time; on
		/// any failure it is not called and the config in use stays as it is.
		/// </summary>
		public void FetchAppConfig(Action<Dictionary<string, object>, DateTime> onFetched)
		{
			HTTPRequest request = new HTTPRequest(new Uri(APP_CONFIG_URL), HTTPMethods.Get, (req, resp) =>
			{
				if (req.Exception != null)
				{
					Debug.LogWarning("App config fetch failed: " + req.Exception.Message);
				}
				if (req.State != HTTPRequestStates.Finished || resp == null || resp.StatusCode != 200)
				{
					Debug.LogWarning("App config not fetched (" + req.State + ")");
					return;
				}

				var answer = Json.Decode(resp.DataAsText) as Dictionary<string, object>;
				var appConfig = answer == null || !answer.ContainsKey("appConfig") ? null : answer["appConfig"] as Dictionary<string, object>;
				if (appConfig == null)
				{
					Debug.LogWarning("App config answer has no appConfig object: " + resp.DataAsText);
					return;
				}

				DateTime serverTime = DateTime.UtcNow;
				if (answer.ContainsKey("serverTime"))
				{
					serverTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(answer["serverTime"]));
				}

				AppConfigUpdater.SetBackendValues(appConfig);
				onFetched(appConfig, serverTime);
			});
			request.Send();
		}
	}
}
