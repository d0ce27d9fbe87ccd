// Stand-in for the Unity engine (not Unity's code): WWW does real HTTP in the background.
// The environment variable KYGAME_SERVER (e.g. http://127.0.0.1:5005) replaces the scheme, host and port of
// every request, so runs and tests reach the local stand-in servers (stubs/Servers) instead of the code's hosts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient sClient = new HttpClient();
		readonly Task<HttpResponseMessage> mTask;
		byte[] mBytes;
		string mError;
		bool mRead;

		readonly string mUrl;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = h.Value.ToString();
					if (key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue; // the client counts the bytes itself
					if (!request.Headers.TryAddWithoutValidation(key, value) && request.Content != null)
					{
						request.Content.Headers.Remove(key);
						request.Content.Headers.TryAddWithoutValidation(key, value);
					}
				}
			mUrl = url;
			mTask = sClient.SendAsync(request);
		}

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Redirect(url));
			request.Content = form.Content();
			mUrl = url;
			mTask = sClient.SendAsync(request);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		/// <summary>The request's address with the scheme, host and port that KYGAME_SERVER names.</summary>
		static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("KYGAME_SERVER");
			if (string.IsNullOrEmpty(server)) return url;
			Uri u = new Uri(url);
			return server.TrimEnd('/') + u.PathAndQuery;
		}

		public bool isDone { get { return mTask.IsCompleted; } }

		void Read()
		{
			if (mRead) return;
			try
			{
				HttpResponseMessage r = mTask.Result;
				mBytes = r.Content.ReadAsByteArrayAsync().Result;
				if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (AggregateException e)
			{
				mError = e.InnerException.Message;
				mBytes = new byte[0];
			}
			mRead = true;
		}

		public string error { get { if (!isDone) return null; Read(); return mError; } }
		public byte[] bytes { get { if (!isDone) return null; Read(); return mBytes; } }
		public string text { get { byte[] b = bytes; return b == null ? "" : System.Text.Encoding.UTF8.GetString(b); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || error != null) return null;
				return new AssetBundle { name = mUrl.Substring(mUrl.LastIndexOf('/') + 1), bytes = mBytes };
			}
		}
	}

	public class WWWForm
	{
		readonly MultipartFormDataContent mContent = new MultipartFormDataContent();

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			ByteArrayContent part = new ByteArrayContent(contents);
			part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			mContent.Add(part, fieldName, fileName);
		}

		internal HttpContent Content() { return mContent; }
	}

	/// <summary>A downloaded bundle: the stand-in keeps its bytes.</summary>
	public class AssetBundle : Object
	{
		public byte[] bytes;
	}
}
