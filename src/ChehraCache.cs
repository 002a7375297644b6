using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;
using UnityEngine;

/// <summary>
/// The players' faces ("chehra"): pictures downloaded from their URLs over BestHTTP, kept on disk
/// under the cache folder and in memory as sprites, so each URL is fetched once.
/// </summary>
public static class ChehraCache
{
    private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, List<Action<bool>>> _downloading = new Dictionary<string, List<Action<bool>>>();
    private static Sprite _defaultChehra;

    // The face shown until (or instead of) a player's own picture.
    public static Sprite DefaultChehra
    {
        get
        {
            if (_defaultChehra == null)
            {
                _defaultChehra = Resources.Load<Sprite>("DefaultChehra");
            }
            return _defaultChehra;
        }
    }

    /// <summary>
    /// Hands the URL's face to onSprite: at once when it is cached, else once it has downloaded;
    /// never when the download fails (the caller keeps showing the default face).
    /// </summary>
    public static void CachedChehraWithURL(string url, Action<Sprite> onSprite)
    {
        Sprite sprite = Cached(url);
        if (sprite != null)
        {
            onSprite(sprite);
            return;
        }
        Download(url, ok =>
        {
            if (ok)
            {
                onSprite(Cached(url));
            }
        });
    }

    /// <summary>
    /// Makes sure the URL's face is in the cache; onDone runs once the download has ended, whether
    /// it worked or not.
    /// </summary>
    public static void DownloadAndCacheChehraWithURL(string url, Action onDone)
    {
        if (Cached(url) != null)
        {
            onDone();
            return;
        }
        Download(url, ok => onDone());
    }

    private static Sprite Cached(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }
        Sprite sprite;
        if (_sprites.TryGetValue(url, out sprite) && sprite != null)
        {
            return sprite;
        }
        string file = FileFor(url);
        if (!File.Exists(file))
        {
            return null;
        }
        sprite = ToSprite(File.ReadAllBytes(file));
        if (sprite != null)
        {
            _sprites[url] = sprite;
        }
        return sprite;
    }

    private static void Download(string url, Action<bool> onDone)
    {
        if (string.IsNullOrEmpty(url))
        {
            onDone(false);
            return;
        }
        // One request per URL; later askers wait for the same answer.
        List<Action<bool>> waiting;
        if (_downloading.TryGetValue(url, out waiting))
        {
            waiting.Add(onDone);
            return;
        }
        waiting = new List<Action<bool>> { onDone };
        _downloading[url] = waiting;
        new HTTPRequest(new Uri(url), (request, response) =>
        {
            _downloading.Remove(url);
            bool ok = request.State == HTTPRequestStates.Finished && response.StatusCode == 200 && ToSprite(response.Data) != null;
            if (ok)
            {
                File.WriteAllBytes(FileFor(url), response.Data);
            }
            else
            {
                Debug.LogWarning("[ChehraCache] Could not download " + url);
            }
            waiting.ForEach(w => w(ok));
        }).Send();
    }

    private static Sprite ToSprite(byte[] data)
    {
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(data))
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    private static string FileFor(string url)
    {
        string folder = Path.Combine(Application.temporaryCachePath, "chehra");
        Directory.CreateDirectory(folder);
        string name = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
        return Path.Combine(folder, name + ".jpg");
    }
}
