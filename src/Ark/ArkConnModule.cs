/*
 * Wraps one UnityWebRequest, built either as a GET of a URL or as a POST of form-encoded text with
 * extra headers. The caller starts it through getModule, waits on the returned AsyncOperation or
 * polls isDone, then reads error, text and responseHeaders from the same request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Ark
{
	public class ArkConnModule 
	{
		public enum NetworkStatusEnum { NotReady, Ready }
		protected UnityWebRequest wr;

		public ArkConnModule(string gameUrl)
		{
			 wr = UnityWebRequest.Get(gameUrl);
		}

		public ArkConnModule(string url, string postData, Dictionary<string, string> header) 
		{
			wr = new UnityWebRequest(url, "POST");
			// The body string becomes raw bytes through ArkUtility.StringToBytes and is sent as
			// application/x-www-form-urlencoded; each dictionary entry becomes one request header.
			UploadHandlerRaw uploadRaw = new UploadHandlerRaw(ArkUtility.StringToBytes(postData));
			uploadRaw.contentType = "application/x-www-form-urlencoded";
			wr.uploadHandler = uploadRaw;
			wr.downloadHandler = new DownloadHandlerBuffer();

			foreach (var kvp in header)
			{
				wr.SetRequestHeader(kvp.Key, kvp.Value);
			}
		}

		public ArkConnModule getConn()
		{
			return this;
		}

		public AsyncOperation getModule()
		{
			return wr.SendWebRequest();
		}

		public string error 
		{
			get 
			{ 
				return wr.error;
			}
		}

		public string text 
		{
			get 
			{ 
				return wr.downloadHandler.text;
			}
		}

		public bool isDone 
		{
			get 
			{ 
				return wr.isDone;
			}
		}

		public Dictionary<string, string> responseHeaders 
		{
			get 
			{ 
				return wr.GetResponseHeaders();
			}
		}
	}
}
