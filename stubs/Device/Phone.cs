// Stand-in for the phone's own side behind the game's UnityBridge (Android OS and the game's native plugin): local notifications are logged and kept until cancelled, permission and push registration answer at once, device ids are fixed; online unless DEVICE_ONLINE=0.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Phone
{
    public sealed class Notification
    {
        public int Id;
        public int DelayMs;
        public string Title;
        public string Body;
        public string Image;
        public string ButtonCopy;
        public string Label;
    }

    // Pending local notifications, in the order they were scheduled; one per id.
    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static bool CameraPermissionGranted;

    public static bool IsOnline
    {
        get { return Environment.GetEnvironmentVariable("DEVICE_ONLINE") != "0"; }
    }

    public static void ScheduleNotification(int id, int delayMs, string title, string body, string image, string buttonCopy, string label)
    {
        Scheduled.RemoveAll(n => n.Id == id);
        Scheduled.Add(new Notification
        {
            Id = id,
            DelayMs = delayMs,
            Title = title,
            Body = body,
            Image = image,
            ButtonCopy = buttonCopy,
            Label = label
        });
        Debug.Log("Notification scheduled: id " + id + " at +" + TimeSpan.FromMilliseconds(delayMs) + " \"" + title + "\": " + body);
    }

    public static void CancelNotification(int id)
    {
        Scheduled.RemoveAll(n => n.Id == id);
        Debug.Log("Notification cancelled: id " + id);
    }

    // The stand-in's setting: the phone's user refuses the camera.
    public static bool RefusesCamera;

    // The phone asks its user, who grants it unless RefusesCamera; the answer means (granted, showRationale).
    public static void AskCameraPermission(Action<bool, bool> onAnswer)
    {
        CameraPermissionGranted = !RefusesCamera;
        onAnswer(CameraPermissionGranted, false);
    }

    public static string RegisterForPush(string senderId)
    {
        return "standin-push-token-" + AndroidId;
    }

    public const string AdvertisingId = "00000000-0000-4000-8000-000000000000";
    public const string AndroidId = "0123456789abcdef";
    public const int YearClass = 2016;
}
