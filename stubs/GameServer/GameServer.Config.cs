// Stand-in for the game's config and telemetry services (the game's own server): app config (DwarpalClient) with a campaign's image, experiments (PaymentsExperimentController), version check (VersionUpdateManager), push token (GCMController) and analytics log (CustomAnalytics), in the JSON shapes their parsers read.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public sealed partial class GameServer
{
    private static readonly byte[] s_BannerPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    // The app config served, section by section as AppConfigManager reads it ("laddooRevive" maps a
    // rank to its revive cost in laddoos; "mmCampaigns" lists each placement's campaigns, running from
    // a day ago for thirty days, with the image that this server serves).
    public Dictionary<string, object> AppConfig = new Dictionary<string, object>
    {
        { "laddooRevive", new Dictionary<string, object> { { "1", 1 } } },
        { "tutorial", new Dictionary<string, object> { { "showSkipSPTutorialButton", false } } },
        { "drCharacters", new Dictionary<string, object> { { "shouldShortCircuit", false } } },
        { "mmCampaigns", new Dictionary<string, object>
            {
                { "titleBanner", new List<object>
                    {
                        new Dictionary<string, object>
                        {
                            { "fileName", "monsoon-banner.png" },
                            { "fileUrl", "https://campaigns.example/mmcampaigns/monsoon-banner.png" },
                            { "startTime", DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds() },
                            { "endTime", DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds() }
                        }
                    }
                }
            }
        }
    };

    // The experiments answer: entries made by AddExperiment.
    public List<object> Experiments = new List<object>();

    // The latest build; 0 answers with the asking build's own version (no update).
    public int CurrentVersion;
    public int PromptAfterDays = 30;
    public string BannerUrl = "https://updates.example/unglee/banner.png";

    // What the game has sent: push tokens, and analytics events without the end-of-batch marker.
    public readonly List<string> PushTokens = new List<string>();
    public readonly List<Dictionary<string, object>> AnalyticsEvents = new List<Dictionary<string, object>>();

    public void AddExperiment(int experimentIdx, bool isActive, int daysRunFor)
    {
        lock (this)
        {
            Experiments.Add(new Dictionary<string, object>
            {
                { "experiment_idx", experimentIdx },
                { "is_active", isActive },
                { "days_run_for", daysRunFor }
            });
        }
    }

    private void AddConfigRoutes()
    {
        Route("GET", "/dwarpal/appConfig", request =>
        {
            lock (this)
            {
                return Response.Json(new Dictionary<string, object>
                {
                    { "appConfig", AppConfig },
                    { "serverTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
                });
            }
        });

        Route("POST", "/game/experimentsConfig", request =>
        {
            lock (this)
            {
                return Response.Json(new Dictionary<string, object> { { "experiments", Experiments } });
            }
        });

        Route("POST", "/unglee/promptAt", request =>
        {
            Dictionary<string, object> asked = request.Json as Dictionary<string, object>;
            int myVersion = asked != null && asked.ContainsKey("my_version") ? Convert.ToInt32(asked["my_version"]) : 0;
            lock (this)
            {
                return Response.Json(new Dictionary<string, object>
                {
                    { "current_version", CurrentVersion > 0 ? CurrentVersion : myVersion },
                    { "prompt_after", PromptAfterDays },
                    { "banner_url", BannerUrl }
                });
            }
        });

        // The update banner and the campaign's image.
        foreach (string image in new[] { "/unglee/banner.png", "/mmcampaigns/monsoon-banner.png" })
        {
            Route("GET", image, request =>
            {
                Response r = new Response();
                r.ContentType = "image/png";
                r.Body = s_BannerPng;
                return r;
            });
        }

        Route("POST", "/bulava/addToken", request =>
        {
            Dictionary<string, object> sent = request.Json as Dictionary<string, object>;
            string token = sent == null ? null : sent["token"] as string;
            if (string.IsNullOrEmpty(token))
            {
                return Response.Json(new Dictionary<string, object> { { "error", "no token" } }, 400);
            }
            lock (this)
            {
                PushTokens.Add(token);
                string tokenId = "tok" + PushTokens.Count;
                string digest = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(tokenId + ":" + token))).ToLowerInvariant();
                return Response.Json(new Dictionary<string, object> { { "tokenID", tokenId }, { "tokenDigest", digest } });
            }
        });

        Route("POST", "/log/cbha.v1.log", request =>
        {
            string json;
            List<object> batch = request.Form.TryGetValue("json", out json) ? BestHTTP.JSON.Json.Decode(json) as List<object> : null;
            if (batch == null)
            {
                return Response.Json(new Dictionary<string, object> { { "error", "no json batch" } }, 400);
            }
            lock (this)
            {
                foreach (object item in batch)
                {
                    Dictionary<string, object> e = item as Dictionary<string, object>;
                    if (e != null && !"end_of_batch".Equals(e.ContainsKey("type") ? e["type"] : null))
                    {
                        AnalyticsEvents.Add(e);
                    }
                }
            }
            return Response.Json(new Dictionary<string, object> { { "status", "ok" } });
        });
    }
}
