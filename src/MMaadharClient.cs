/*
 * Gives the device a lasting identity on the game server and lets other code wait for it. Start
 * loads a stored mmid and secret from PlayerPrefs, or registers the device over HTTP and retries
 * after _RetryAfterSeconds until the answer holds both fields. OnLoaded then sets MMID, passes the
 * pair to BranchInitializer and runs every callback queued by PostMMIDAndSecretLoaded.
 * AppendToClientExt goes through that queue, so its POST is only sent once the identity exists.
 * Instance returns a component already in the scene, or makes one on a new GameObject.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using BestHTTP.Forms;
using BestHTTP.JSON;
using UnityEngine;

/// <summary>
/// The device's identity on the game server ("MM aadhar"): on first start it registers the device
/// and keeps the mmid and secret it is given; facts about the client (ad ids, install referrer
/// parameters, ...) are appended to the identity's "client ext" on the server once it is known.
/// </summary>
public class MMaadharClient : MonoBehaviour
{
    const string REGISTER_URL = "https://service.game.example/mmaadhar/register";
    const string CLIENT_EXT_URL = "https://service.game.example/mmaadhar/clientExt";
    /// <summary>
    /// Start checks only whether KEY_MMID exists, and reads the secret along with it; Register
    /// writes both keys together.
    /// </summary>
    const string KEY_MMID = "MMAADHAR_MMID";
    const string KEY_SECRET = "MMAADHAR_SECRET";

    public float _RetryAfterSeconds = 30f;

    static MMaadharClient _instance;

    string _secret;
    /// <summary>
    /// Set while a registration request is in flight, so a second Register call returns at once;
    /// the response callback clears it before either storing or retrying.
    /// </summary>
    bool _registering;
    /// <summary>
    /// Callbacks that asked for the identity before it was known; OnLoaded empties the list and
    /// runs each one once.
    /// </summary>
    readonly List<Action<string, string>> _waitingForLoad = new List<Action<string, string>>();

    public static MMaadharClient Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MMaadharClient>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("MMaadharClient").AddComponent<MMaadharClient>();
            }
            return _instance;
        }
    }

    // Null until the device has an identity.
    public string MMID { get; private set; }

    /// <summary>
    /// Keeps letters, digits, '-' and '_' of an id, in lower case ("" for none).
    /// </summary>
    public static string Cleaned(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        StringBuilder cleaned = new StringBuilder();
        // Trimming happens before filtering, so an input such as " Ab-C.9 " comes back as "ab-c9".
        foreach (char c in value.Trim().ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(c) || c == '-' || c == '_')
            {
                cleaned.Append(c);
            }
        }
        return cleaned.ToString();
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        if (PlayerPrefs.HasKey(KEY_MMID))
        {
            OnLoaded(PlayerPrefs.GetString(KEY_MMID), PlayerPrefs.GetString(KEY_SECRET));
        }
        else
        {
            Register();
        }
    }

    /// <summary>
    /// Runs onLoaded(mmid, secret) once the identity is known: at once if it is.
    /// </summary>
    public void PostMMIDAndSecretLoaded(Action<string, string> onLoaded)
    {
        if (MMID != null)
        {
            // When the identity is already known, the callback runs synchronously inside this call
            // rather than later.
            onLoaded(MMID, _secret);
        }
        else
        {
            _waitingForLoad.Add(onLoaded);
        }
    }

    public void AppendToClientExt(string key, object value)
    {
        PostMMIDAndSecretLoaded((mmid, secret) =>
        {
            HTTPUrlEncodedForm form = new HTTPUrlEncodedForm();
            form.AddField("mmid", mmid);
            form.AddField("secret", secret);
            // The ext field holds a JSON object with one entry, so each call sends a single key
            // and its value.
            form.AddField("ext", Json.Encode(new Dictionary<string, object> { { key, value } }));
            HTTPRequest request = new HTTPRequest(new Uri(CLIENT_EXT_URL), HTTPMethods.Post, (req, resp) =>
            {
                // A failure is only logged; this request is not sent again.
                if (req.State != HTTPRequestStates.Finished || resp.StatusCode != 200)
                {
                    Debug.LogWarning("[MMaadhar] Could not append " + key + " to the client ext");
                }
            });
            request.SetForm(form);
            request.Send();
        });
    }

    void Register()
    {
        if (_registering)
        {
            return;
        }
        _registering = true;
        HTTPUrlEncodedForm form = new HTTPUrlEncodedForm();
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform", Application.platform.ToString());
        HTTPRequest request = new HTTPRequest(new Uri(REGISTER_URL), HTTPMethods.Post, (req, resp) =>
        {
            _registering = false;
            // An unfinished request, a non-200 status or a body that does not decode to a JSON
            // object gives null, and the registration is retried.
            Dictionary<string, object> answer = req.State == HTTPRequestStates.Finished && resp.StatusCode == 200 ? Json.Decode(resp.DataAsText) as Dictionary<string, object> : null;
            if (answer == null || !(answer.ContainsKey("mmid") && answer.ContainsKey("secret")))
            {
                Debug.LogWarning("[MMaadhar] Registration failed, retrying in " + _RetryAfterSeconds + "s");
                this.RunLater(_RetryAfterSeconds, Register);
                return;
            }
            // Saving before OnLoaded means the next Start finds KEY_MMID and skips registration.
            PlayerPrefs.SetString(KEY_MMID, (string)answer["mmid"]);
            PlayerPrefs.SetString(KEY_SECRET, (string)answer["secret"]);
            PlayerPrefs.Save();
            OnLoaded((string)answer["mmid"], (string)answer["secret"]);
        });
        request.SetForm(form);
        request.Send();
    }

    void OnLoaded(string mmid, string secret)
    {
        MMID = mmid;
        _secret = secret;
        if (BranchInitializer.Instance != null)
        {
            BranchInitializer.Instance.SetMMIDToBranch(mmid, secret);
        }
        // Copying and clearing before running empties the queue first, so each waiting callback
        // runs exactly once.
        List<Action<string, string>> waiting = new List<Action<string, string>>(_waitingForLoad);
        _waitingForLoad.Clear();
        waiting.ForEach(w => w(mmid, secret));
    }
}
