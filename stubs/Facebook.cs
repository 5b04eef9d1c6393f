// Stand-in for the Facebook SDK for Unity: signs in the profile given by the FB_PROFILE environment variable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod { GET, POST }

	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface IShareResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public IEnumerable<string> Permissions { get; internal set; }
	}

	internal class FacebookResult : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public string Description { get; set; }

		public override string ToString()
		{
			return Description ?? RawResult ?? Error ?? string.Empty;
		}
	}

	public static class FB
	{
		private static string profile = null;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get; private set; }

		/// <summary>
		/// Completes at once and calls onInitComplete synchronously. onHideUnity is never called
		/// here, while the SDK calls it when its own screens cover the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		/// <summary>
		/// Empty here; the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		/// <summary>
		/// Signs in the FB_PROFILE profile with the requested permissions; unset or empty: cancelled.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string json = Environment.GetEnvironmentVariable("FB_PROFILE");
			FacebookResult result = new FacebookResult();
			if (string.IsNullOrWhiteSpace(json))
			{
				profile = null;
				IsLoggedIn = false;
				AccessToken.CurrentAccessToken = null;
				result.Cancelled = true;
				result.Description = "login cancelled";
			}
			else
			{
				profile = json.Trim();
				IsLoggedIn = true;
				AccessToken token = new AccessToken();
				token.Permissions = new List<string>(permissions ?? new string[0]);
				AccessToken.CurrentAccessToken = token;
				result.RawResult = profile;
			}
			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			profile = null;
			IsLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Answers "/me..." with the signed-in profile's JSON; anything else gets an Error.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			FacebookResult result = new FacebookResult();
			if (!IsLoggedIn)
				result.Error = "not logged in";
			else if (query != null && query.StartsWith("/me"))
				result.RawResult = profile;
			else
				result.Error = "unsupported query " + query;
			if (callback != null)
				callback(result);
		}

		/// <summary>
		/// Logs the post it would make and answers with a result naming it.
		/// </summary>
		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			string post = "\"" + linkDescription + "\" " + link + " (" + linkName + ": " + linkCaption + ")";
			Debug.Log("FB.FeedShare would post " + post);
			FacebookResult result = new FacebookResult();
			result.Description = "Posted " + post;
			if (callback != null)
				callback(result);
		}
	}
}
