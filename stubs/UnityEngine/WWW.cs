// A stand-in for the Unity engine, not Unity's code: a request goes to the page's origin, as a
// WebGL build's requests go through the browser, and is answered by the page's global function
// serveRequest(method, url, body), which returns { status, text }.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class WWW
	{
		public string text { get; private set; }

		/// <summary>
		/// Null for a 2xx status, else the status and its reason, e.g. "403 Forbidden".
		/// </summary>
		public string error { get; private set; }

		public WWW(string url) : this("GET", url, null)
		{
		}

		public WWW(string url, byte[] postData) : this("POST", url, Encoding.UTF8.GetString(postData))
		{
		}

		private WWW(string method, string url, string body)
		{
			int status = 404;
			if ((bool)Application.Evaluate("typeof serveRequest == 'function'"))
			{
				var answer = (IDictionary<string, object>)Application.page.Invoke("serveRequest", method, url, body).ToObject();
				status = Convert.ToInt32(answer["status"]);
				text = (string)answer["text"];
			}
			if (status < 200 || status > 299)
				error = status + " " + Regex.Replace(((HttpStatusCode)status).ToString(), "(?<=[a-z])(?=[A-Z])", " ");
		}
	}

	public class WWWForm
	{
		private readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
		}

		/// <summary>
		/// The fields url-encoded, as the body of a POST.
		/// </summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
		}
	}
}
