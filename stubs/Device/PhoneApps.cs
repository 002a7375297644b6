// Stand-in for the phone's apps, share sheet and photo gallery (Android OS behind the game's share and gallery helpers): installed apps are a list, a share is logged and kept, the gallery hands back the photo it has been given.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PhoneApps
{
    public sealed class Share
    {
        public string App;
        public string Text;
        public string ImagePath;
    }

    public static readonly List<string> Installed = new List<string> { "com.whatsapp", "com.facebook.katana" };

    // Every share handed to the phone, in order; App is null for the phone's own chooser.
    public static readonly List<Share> Shares = new List<Share>();

    public static readonly List<string> OpenedAppInfo = new List<string>();

    // The photo the player picks in the gallery; null means the player backs out of the picker.
    public static Texture2D GalleryPhoto = new Texture2D(800, 600);

    public static bool IsInstalled(string packageName)
    {
        return Installed.Contains(packageName);
    }

    public static void ShareTo(string app, string text, string imagePath)
    {
        Shares.Add(new Share { App = app, Text = text, ImagePath = imagePath });
        Debug.Log("Share to " + (app ?? "chooser") + ": \"" + text + "\"" + (string.IsNullOrEmpty(imagePath) ? "" : " with " + imagePath));
    }

    public static void OpenAppInfo(string packageName)
    {
        OpenedAppInfo.Add(packageName);
        Debug.Log("App info opened for " + packageName);
    }

    public static void PickGalleryPhoto(Action<Texture2D> onPicked)
    {
        Debug.Log("Gallery: " + (GalleryPhoto != null ? "photo picked" : "picker closed"));
        onPicked(GalleryPhoto);
    }

    public static void Reset()
    {
        Installed.Clear();
        Installed.Add("com.whatsapp");
        Installed.Add("com.facebook.katana");
        Shares.Clear();
        OpenedAppInfo.Clear();
        GalleryPhoto = new Texture2D(800, 600);
    }
}
