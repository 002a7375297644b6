/*
 * Registers the device for GCM push messages and commits the token to a server, which replies with
 * a token ID and digest that are stored in ZPlayerPrefs and cached in fields. Start runs the
 * registration coroutine. ForceReregistration clears the stored and cached values and runs it
 * again. The coroutine exits early when both keys are already stored. Otherwise it waits for the
 * bridge callback, posts the token from a background queue, and sets HasPushToken from whether the
 * reply was stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using BestHTTP.JSON;
using UnityEngine;

public class GCMController : MonoBehaviour
{
	private UnityBridge _UnityBridge;
	/// <summary>
	/// Set true when the coroutine finds both keys already stored, or set from the commit result;
	/// ForceReregistration resets it to false.
	/// </summary>
	private bool _hasPushToken;
	private string _cachedTokenID;
	private string _cachedTokenDigest;
	private string _URIDir = "https://push.example/bulava/";
	private string AddTokenEndpoint = "addToken";

	private string gcm_token_id_player_prefs_key = "gcm_token_id_player_prefs";
	private string gcm_token_digest_player_prefs_key = "gcm_token_digest_player_prefs";

	void Start()
	{
		_UnityBridge = GetComponent<UnityBridge>();
		StartCoroutine(GCMTokenToBulavaCR());
	}

	public bool HasPushToken
	{
		get { return _hasPushToken; }
	}

	public string TokenID()
	{
		// Reads the stored value on first use and then serves it from the field until
		// ForceReregistration clears it or a commit replaces it.
		if(_cachedTokenID == null)
		{
			_cachedTokenID = ZPlayerPrefs.GetString(gcm_token_id_player_prefs_key);
		}
		return _cachedTokenID;
	}

	public string TokenDigest()
	{
		if(_cachedTokenDigest == null)
		{
			_cachedTokenDigest  = ZPlayerPrefs.GetString(gcm_token_digest_player_prefs_key);
		}
		return _cachedTokenDigest;
	}

	public void ForceReregistration()
	{
		_hasPushToken = false;
		_cachedTokenID = null;
		_cachedTokenDigest = null;
		// Removing both keys makes the coroutine's HasKey check fail, so it requests a fresh token
		// instead of returning early.
		ZPlayerPrefs.DeleteKey(gcm_token_id_player_prefs_key);
		ZPlayerPrefs.DeleteKey(gcm_token_digest_player_prefs_key);
		PlayerPrefs.Save();
		StartCoroutine(GCMTokenToBulavaCR());
	}

	IEnumerator GCMTokenToBulavaCR()
	{
		yield return new WaitForSeconds(2f);

		// Already did this once, no need to do this again
		if(ZPlayerPrefs.HasKey(gcm_token_id_player_prefs_key) && ZPlayerPrefs.HasKey(gcm_token_digest_player_prefs_key))
		{
			Debug.Log("GCM registration not required.");
			_hasPushToken = true;
			yield break;
		}

		string gcmToken = null;

		Debug.Log("Requesting GCM token");

		// The callback assigns gcmToken only on success; the loop below polls once per frame until
		// it is set.
		_UnityBridge.RegisterForGCM("YOUR_GCM_SENDER_ID", delegate(bool didSucceed, string tok)
		                           {
			if(didSucceed)
			{
				Debug.Log ("Received GCM token " + tok);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("WS:GCM:RegisterReceived", 1f);
				gcmToken = tok;
			}
			else
			{
				Debug.Log ("GCM registration failed");
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("WS:GCM:RegisterFailed", 1f);
				
			}
		});

		while (gcmToken == null)
		{
			yield return null;
		}

		// An empty token ends the coroutine before any request is sent.
		if(gcmToken.Length == 0)
		{
			Debug.Log ("GCM token returned is empty. This probably means we are in an emulator. No GCM here.");

			yield break;
		}
		
		// We have the gcm token, send it via bulava to the game servers

		Debug.Log ("Committing GCM token to bulava");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("WS:GCM:RegisterCommitStarted", 1f);

		bool didCommitSucceed = false;
		bool isDone = false;
		// The request is built and sent on a background queue, but its handler moves back to the
		// foreground queue, where it writes prefs and the flags this coroutine polls.
		ThreadingUtils.RunOnBackgroundQueue (
			delegate() {
				var httpRequest = new HTTPRequest(new Uri(_URIDir + AddTokenEndpoint),BestHTTP.HTTPMethods.Post,delegate(HTTPRequest req, HTTPResponse resp) {
					ThreadingUtils.RunOnForegroundQueue(
						delegate(){
							try 
							{
								if(req.Exception != null)
								{
									Debug.LogError(req.Exception);
								}

								// Every failure here, including a missing key or a non-object JSON
								// body, throws into the catch, so isDone is still set and the wait
								// loop ends.
								if(resp == null || resp.StatusCode != 200 || resp.Data == null || resp.Data.Length == 0) {
									throw new Exception("invalid response");
								}

								Dictionary<string, object> decodedResp = Json.Decode(resp.DataAsText) as Dictionary<string, object>;
								var tokenID = decodedResp["tokenID"] as string;
								var tokenDigest = decodedResp["tokenDigest"] as string;

								if(tokenID == null)
								{
									throw new Exception("tokenID is null");
								}
								if(tokenDigest == null)
								{
									throw new Exception("tokenDigest is null");
								}

								// Both keys are saved, so a later run passes the HasKey check and
								// skips registration.
								ZPlayerPrefs.SetString(gcm_token_id_player_prefs_key, tokenID);
								ZPlayerPrefs.SetString(gcm_token_digest_player_prefs_key, tokenDigest);
								PlayerPrefs.Save();
								_cachedTokenID = tokenID;
								_cachedTokenDigest = tokenDigest;

								didCommitSucceed = true;
							}
							catch(Exception e)
							{
								Debug.LogWarning("could not commit GCM token to bulava. e.Message: " + e.Message);
							}
							
							isDone = true;
						}
					);
				});

				httpRequest.AddHeader("Content-Type", "application/json");
				
				// The body is a JSON object with a single "token" field, encoded as UTF-8.
				httpRequest.RawData = Encoding.UTF8.GetBytes(Json.Encode(new Dictionary<string, string>() {
					{"token", gcmToken},
				}));
				
				httpRequest.Send();
			}
		);

		while(!isDone)
			yield return null;

		if(didCommitSucceed)
		{
			Debug.Log ("Did commit GCM token to bulava");
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("WS:GCM:RegisterCommitDone", 1f);
		}
		else
		{
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("WS:GCM:RegisterCommitFailed", 1f);
		}

		_hasPushToken = didCommitSucceed;
	}
}
