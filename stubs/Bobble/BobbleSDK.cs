// Stand-in for the Bobble head-making SDK (BobbleAI, the maker's own, not fetched): set up with a key, it turns a photo into a head texture (the face area cut out as an oval) on the device, with no server.
using System;
using UnityEngine;

namespace BobbleAI
{
    public class BobbleHead
    {
        public bool Success;
        public string ErrorCode;
        public string BobbleID;
        public string Gender;
        public Texture2D Head;
    }

    public static class BobbleSDK
    {
        public const string ErrorNotConfigured = "9001";
        public const string ErrorInAPICall = "9002";

        // Heads come out this size: as tall as the rig's 1.39 head units need, at 200 pixels.
        public const int HeadWidth = 144;
        public const int HeadHeight = 200;
        private const int MinPhotoSide = 64;

        private static int s_HeadCount;

        public static bool IsConfigured { get; private set; }

        // The stand-in's settings: whether setup reaches the maker, and the gender its face check reports.
        public static bool SetupFails;
        public static string FaceGender = "male";

        public static event Action<string> OnWarning;

        public static void Configure(string appKey, Action<bool> onDone)
        {
            IsConfigured = !SetupFails && !string.IsNullOrEmpty(appKey);
            Debug.Log("BobbleSDK: setup " + (IsConfigured ? "done" : "failed"));
            if (onDone != null)
            {
                onDone(IsConfigured);
            }
        }

        public static void CreateHead(Texture2D photo, Action<BobbleHead> onDone)
        {
            BobbleHead result = new BobbleHead();
            if (!IsConfigured)
            {
                result.ErrorCode = ErrorNotConfigured;
            }
            else if (photo == null || photo.width <= 0 || photo.height <= 0)
            {
                result.ErrorCode = ErrorInAPICall;
            }
            else
            {
                if (photo.width < MinPhotoSide || photo.height < MinPhotoSide)
                {
                    Warn("LowResolution");
                }
                s_HeadCount++;
                result.Success = true;
                result.BobbleID = "bobble-" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "-" + s_HeadCount;
                result.Gender = FaceGender;
                result.Head = CutHead(photo);
            }
            Debug.Log("BobbleSDK: head " + (result.Success ? "made: " + result.BobbleID : "failed: " + result.ErrorCode));
            onDone(result);
        }

        private static void Warn(string warning)
        {
            Debug.LogWarning("BobbleSDK: warning " + warning);
            if (OnWarning != null)
            {
                OnWarning(warning);
            }
        }

        // The face is taken as the middle of the photo: the largest box of the head's shape that fits in
        // the central 80%, scaled to the head size, and clear outside the oval.
        private static Texture2D CutHead(Texture2D photo)
        {
            float boxH = Mathf.Min(photo.height * 0.8f, photo.width * 0.8f * HeadHeight / HeadWidth);
            float boxW = boxH * HeadWidth / HeadHeight;
            float left = (photo.width - boxW) / 2f;
            float bottom = (photo.height - boxH) / 2f;

            Texture2D head = new Texture2D(HeadWidth, HeadHeight);
            for (int y = 0; y < HeadHeight; y++)
            {
                for (int x = 0; x < HeadWidth; x++)
                {
                    float u = (x + 0.5f) / HeadWidth;
                    float v = (y + 0.5f) / HeadHeight;
                    float dx = (u - 0.5f) * 2f;
                    float dy = (v - 0.5f) * 2f;
                    Color c = new Color(0f, 0f, 0f, 0f);
                    if (dx * dx + dy * dy <= 1f)
                    {
                        c = photo.GetPixel((int)(left + u * boxW), (int)(bottom + v * boxH));
                        c.a = 1f;
                    }
                    head.SetPixel(x, y, c);
                }
            }
            head.Apply();
            return head;
        }

        public static void Reset()
        {
            IsConfigured = false;
            SetupFails = false;
            FaceGender = "male";
            OnWarning = null;
        }
    }
}
