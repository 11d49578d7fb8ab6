// Stand-in for the Facebook SDK's FB: a local sign-in, no network. A sign-in is granted whenever the code asks for one:
// the token of this device's local user (an id made once and kept, and a name); LogOut drops the token. The graph
// answers "me" with the user's id and name and "<id>/picture" with a blank placeholder picture of the asked size,
// both only while signed in.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public string RawResult { get { return null; } }
            public bool Cancelled { get { return false; } }
            public AccessToken AccessToken { get; set; }
            public IList<object> ResultList { get { return null; } }
            public Texture2D Texture { get; set; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (PlayerPrefs.GetString(AccessToken.UserIdKey, "") == "")
                PlayerPrefs.SetString(AccessToken.UserIdKey, "10" + Math.Abs((long)Guid.NewGuid().GetHashCode()).ToString("D10"));
            PlayerPrefs.SetInt(AccessToken.SignedInKey, 1);
            PlayerPrefs.Save();
            callback(new Result { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut()
        {
            PlayerPrefs.SetInt(AccessToken.SignedInKey, 0);
            PlayerPrefs.Save();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            Match picture = Regex.Match(query, @"^/?(\w+)/picture.*width=(\d+)&height=(\d+)");
            var result = new Result();
            if (token == null)
                result.Error = "No access token";
            else if (picture.Success)
                result.Texture = new Texture2D(int.Parse(picture.Groups[2].Value), int.Parse(picture.Groups[3].Value)) { name = "Picture " + picture.Groups[1].Value };
            else if (query.TrimStart('/') == "me")
                result.ResultDictionary = new Dictionary<string, object> { { "id", token.UserId }, { "name", "Player " + token.UserId.Substring(token.UserId.Length - 4) } };
            else
                result.Error = "Unknown query " + query;
            callback(result);
        }
    }
}
