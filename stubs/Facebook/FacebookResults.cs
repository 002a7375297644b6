// Stand-in for the Facebook SDK for Unity's result types and delegates (Facebook.Unity): plain data the stand-in FB fills in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum ShareDialogMode
    {
        DEFAULT,
        NATIVE,
        WEB,
        FEED
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = new List<string>(permissions);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string PostId { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        // The SDK parses RawResult with its MiniJSON, so whole numbers come out as long.
        internal static Result FromJson(string raw)
        {
            Result r = new Result();
            r.RawResult = raw;
            r.ResultDictionary = Facebook.MiniJSON.Json.Deserialize(raw) as IDictionary<string, object>;
            return r;
        }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(IEnumerable<string> list)
        {
            return list == null ? string.Empty : string.Join(",", list);
        }
    }
}
