using System;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Keeps a local copy of each WhatsApp share image that the app config names
/// (referral.whatsappShareImagesUrl), as persistentDataPath/whatsapp_share_KEY.
/// </summary>
public class WhatsAppShareImageCacher
{
	static WhatsAppShareImageCacher _Instance;

	public static WhatsAppShareImageCacher Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new WhatsAppShareImageCacher();
			}
			return _Instance;
		}
	}

	public static string CachedImagePath(string key)
	{
		return Path.Combine(Application.persistentDataPath, "whatsapp_share_" + key);
	}

	/// <summary>
	/// Downloads the images that are not cached yet; a failed download is tried again on the next
	/// call.
	/// </summary>
	public void Initialize()
	{
		foreach (KeyValuePair<string, string> entry in AppConfigManager.WhatsappShareImagesURLs)
		{
			string path = CachedImagePath(entry.Key);
			Uri url;
			if (File.Exists(path) || !Uri.TryCreate(entry.Value, UriKind.Absolute, out url))
			{
				continue;
			}

			new HTTPRequest(url, HTTPMethods.Get, (req, resp) =>
			{
				if (resp != null && resp.StatusCode == 200)
				{
					File.WriteAllBytes(path, resp.Data);
				}
				else
				{
					Debug.LogWarning("Could not cache the WhatsApp share image " + entry.Key);
				}
			}).Send();
		}
	}
}
