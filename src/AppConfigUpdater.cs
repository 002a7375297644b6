using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BestHTTP.JSON;
using UnityEngine;

/// <summary>
/// Backend values: the top-level keys of the app config, from the last download or else from the
/// config persisted by the previous one.
/// </summary>
public static class AppConfigUpdater
{
	static Dictionary<string, object> _BackendValues;

	public static void SetBackendValues(Dictionary<string, object> appConfig)
	{
		_BackendValues = appConfig;
	}

	/// <summary>
	/// The value as text (true/false in lower case, numbers invariant, objects as JSON), or null
	/// when the config has none.
	/// </summary>
	public static string GetBackendValueFor(string key)
	{
		if (_BackendValues == null)
		{
			_BackendValues = LoadPersisted();
		}

		object value;
		if (key == null || !_BackendValues.TryGetValue(key, out value) || value == null)
		{
			return null;
		}
		if (value is string)
		{
			return (string)value;
		}
		if (value is bool)
		{
			return (bool)value ? "true" : "false";
		}
		if (value is double)
		{
			return ((double)value).ToString(CultureInfo.InvariantCulture);
		}
		return Json.Encode(value);
	}

	static Dictionary<string, object> LoadPersisted()
	{
		var filePath = Application.persistentDataPath + "/persisted-app-config.json";
		if (File.Exists(filePath))
		{
			var persisted = Json.Decode(File.ReadAllText(filePath)) as Dictionary<string, object>;
			if (persisted != null)
			{
				return persisted;
			}
		}
		return new Dictionary<string, object>();
	}
}
