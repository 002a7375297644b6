/*
 * Collects gameplay events in an in-memory list, writes them to a log file in persistent storage
 * every five seconds, and posts that file to a server every fifteen seconds. Events come in
 * through LogCatActLab or LogEventObject, which add a timestamp and two identifiers on a
 * background queue. The two coroutines started in Start coordinate through fileWriterIsDone and
 * fileReaderIsDone: each one polls the other's flag before it clears its own and starts its
 * background work. The file is deleted after any server response, including a failed one, and is
 * kept only when no response object arrives.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using BestHTTP;
using BestHTTP.JSON;
using BestHTTP.Forms;
using System.IO;

public class CustomAnalytics : MonoBehaviour {

    private string _URIDir = "https://analytics.example/log/";

    /// <summary>
    /// The check is count &lt;= limit, so the list can hold 51 events before new ones are dropped.
    /// </summary>
    private static int IN_MEMORY_CACHE_LIMIT = 50;
    /// <summary>
    /// Measured in bytes through FileInfo.Length and checked before each append, so one batch can
    /// push the file past this size before later batches are dropped.
    /// </summary>
    private static int ON_DISK_CACHE_LIMIT = 100000;
    /// <summary>
    /// Preferences key for the generated install identifier, so the same value is reused on later
    /// launches.
    /// </summary>
    private static string CUSTOM_ID2_KEY = "z_player_pref_custom_analytics_instID";
    private static string ANALYTICS_FILE_NAME = "custom_analytics.log";

    /// <summary>
    /// The active instance. A second component finds this already set and disables itself.
    /// </summary>
    private static CustomAnalytics _I;
    private static ArrayList inMemoryCache = new ArrayList();
    /// <summary>
    /// Volatile because the background queue sets these flags while the coroutines poll them on the
    /// main thread.
    /// </summary>
    private volatile bool fileWriterIsDone = true;
    private volatile bool fileReaderIsDone = true;

    private static string CustomAnalyticsID1;
    private static string CustomAnalyticsID2;

    void Awake()
    {
        // Disabling the duplicate in Awake means Unity never calls its Start, so it never starts a
        // second pair of coroutines.
        if (_I != null)
        {
            Debug.LogWarning("Another instance of custom analytics found. Deactivating myself.");
            enabled = false;
            return;
        }
        _I = this;

        CustomAnalyticsID1 = SystemInfo.deviceUniqueIdentifier;
        // Reuses the stored GUID if there is one; otherwise it makes a new one, stores it, and
        // calls PlayerPrefs.Save to write the preferences out at once.
        if (ZPlayerPrefs.HasKey(CUSTOM_ID2_KEY))
        {
            CustomAnalyticsID2 = ZPlayerPrefs.GetString(CUSTOM_ID2_KEY);
        }
        else
        {
            CustomAnalyticsID2 = Guid.NewGuid().ToString();
            ZPlayerPrefs.SetString(CUSTOM_ID2_KEY, CustomAnalyticsID2);
            PlayerPrefs.Save();
        }

        // The identifiers are set before this call because EnrichOnLog copies them into the event.
        LogCatActLab("lifecycle", "launch");
    }

    void Start()
    {
        _I = this;
        StartCoroutine(PersistInMemoryCacheToFile());
        StartCoroutine(UploadAnalytics());
    }

    /// <summary>
    /// Changes the caller's dictionary in place and returns that same object. Dictionary.Add throws
    /// if a key already exists, so events must not already contain type, utcLogT, sInfoID or
    /// instID. utcLogT is a 14-digit UTC stamp that runs from the year down to the second.
    /// </summary>
    private static Dictionary<string, object> EnrichOnLog(Dictionary<string, object> o)
    {
        o.Add("type", "user_event");
        o.Add("utcLogT", DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
        o.Add("sInfoID", CustomAnalyticsID1);
        o.Add("instID", CustomAnalyticsID2);

        return o;
    }

    /// <summary>
    /// Returns at once. The dictionary is enriched and queued later on the background queue, so the
    /// caller should not reuse it.
    /// </summary>
    public static void LogEventObject(Dictionary<string, object> eo) // eo -> event object
    {
        ThreadingUtils.RunOnBackgroundQueue(delegate ()
        {
            if (inMemoryCache.Count <= IN_MEMORY_CACHE_LIMIT)
            {
                eo = EnrichOnLog(eo);
                inMemoryCache.Add(eo);
            }
            else
            {
                Debug.LogWarning("Dropping event because the in memory cache is full!");
            }
        });
    }

    /// <summary>
    /// lab is added only when it is non-null.
    /// </summary>
    public static void LogCatActLab(string cat, string act, string lab = null)
    {
        Dictionary<string, object> eventObject = new Dictionary<string, object>();
        eventObject.Add("cat", cat);
        eventObject.Add("act", act);
        if (lab != null) eventObject.Add("lab", lab);
        LogEventObject(eventObject);
    }

    // Persists Cache every 5 seconds
    IEnumerator PersistInMemoryCacheToFile()
    {
        // This is the same path UploadAnalytics reads and deletes.
        string fp = Application.persistentDataPath + "/" + ANALYTICS_FILE_NAME;

        while (true)
        {
            yield return new WaitForSeconds(5);

            while (!fileReaderIsDone) yield return null;

            // Cleared before the work is queued so the upload coroutine waits until the background
            // write finishes.
            fileWriterIsDone = false;
            ThreadingUtils.RunOnBackgroundQueue(delegate ()
            {
                if (inMemoryCache.Count > 0)
                {
                    // Creates an empty file so the length check below has a file to measure.
                    if (!File.Exists(fp)) File.Create(fp).Close();

                    if (new FileInfo(fp).Length <= ON_DISK_CACHE_LIMIT)
                    {
                        StringBuilder flatEventList = new StringBuilder();

                        // Each event becomes one JSON line ending in ",\n". For two events the
                        // file grows by {..},\n{..},\n, and UploadAnalytics later wraps this into
                        // an array.
                        for (int i = 0; i < inMemoryCache.Count; i++)
                        {
                            string eventOneLine = Json.Encode(inMemoryCache[i] as Dictionary<string, object>);
                            flatEventList.Append(eventOneLine);
                            flatEventList.Append(",\n");
                        }

                        File.AppendAllText(fp, flatEventList.ToString(), Encoding.UTF8);
                    }
                    else
                    {
                        Debug.LogWarning("Dropping events because the on disk cache is full!");
                    }
                    // The list is cleared whether the batch was written or dropped.
                    inMemoryCache.Clear();
                }
                fileWriterIsDone = true;
            });
            while (!fileWriterIsDone) yield return null;
        }
    }

    // Uploads events to server every 15 sec
    IEnumerator UploadAnalytics()
    {
        string fp = Application.persistentDataPath + "/" + ANALYTICS_FILE_NAME;
        Uri uri = new Uri(_URIDir + "cbha.v1.log");

        while (true)
        {
            yield return new WaitForSeconds(15);

            while (!fileWriterIsDone) yield return null;

            // Cleared first so the writer coroutine waits while the file is read and sent. The
            // HTTP callback, or the no-file branch, sets it again.
            fileReaderIsDone = false;
            ThreadingUtils.RunOnBackgroundQueue(delegate ()
            {
                if (File.Exists(fp))
                {
                    StringBuilder flatEventList = new StringBuilder();
                    flatEventList.Append("[");
                    flatEventList.Append(File.ReadAllText(fp));
                    // The end_of_batch object follows the trailing comma of the last line, so the
                    // result is a valid array. A file holding {a},\n becomes
                    // [{a},\n{"type":"end_of_batch"}].
                    flatEventList.Append(Json.Encode(new Dictionary<string, object> { { "type", "end_of_batch" } }));
                    flatEventList.Append("]");

                    HTTPRequest req = new HTTPRequest(uri, HTTPMethods.Post, delegate (HTTPRequest request, HTTPResponse response) {
                        // With a response of any status the file is deleted, and a non-200 status
                        // only logs a warning. With a null response the file stays for the next
                        // cycle.
                        if (response != null)
                        {
                            if (response.StatusCode != 200)
                            {
                                Debug.LogWarning("Dropping events because there was an error on pushing them!");
                            }
                            File.Delete(fp);
                        }
                        fileReaderIsDone = true;
                    });
                    // The whole array is sent as one url-encoded form field named json.
                    HTTPUrlEncodedForm form = new HTTPUrlEncodedForm();
                    form.AddField("json", flatEventList.ToString());
                    req.SetForm(form);
                    req.Send();
                }
                else
                {
                    // No file means nothing to upload, so the writer is released at once.
                    fileReaderIsDone = true;
                }
            });
            while (!fileReaderIsDone) yield return null;
        }
    }
}
