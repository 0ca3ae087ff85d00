// Stands in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient; the operation completes on the frame after the reply.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		CancellationTokenSource cancel;
		UnityWebRequestAsyncOperation operation;

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; }
		public bool isDone { get { return result != Result.InProgress; } }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, "POST")
			{
				uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] },
				downloadHandler = new DownloadHandlerBuffer()
			};
		}

		/// <summary>
		/// No name check here; Unity throws for a null or empty header name.
		/// </summary>
		public void SetRequestHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
			operation = new UnityWebRequestAsyncOperation();
			cancel = new CancellationTokenSource();
			HttpRequestMessage message;
			try { message = BuildMessage(); }
			catch (Exception e) { Finish(0, null, Result.ConnectionError, e.Message); return operation; }
			Host.BeginWork();
			Task.Run(() => Send(message, cancel.Token));
			return operation;
		}

		HttpRequestMessage BuildMessage()
		{
			var message = new HttpRequestMessage(new HttpMethod(method), url);
			if (uploadHandler != null)
			{
				message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
			}
			foreach (var h in headers)
			{
				if (message.Headers.TryAddWithoutValidation(h.Key, h.Value) || message.Content == null) continue;
				message.Content.Headers.Remove(h.Key);
				message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			return message;
		}

		async Task Send(HttpRequestMessage message, CancellationToken token)
		{
			long code = 0;
			byte[] body = null;
			string err = null;
			var res = Result.Success;
			try
			{
				using (var reply = await client.SendAsync(message, token))
				{
					code = (long)reply.StatusCode;
					body = await reply.Content.ReadAsByteArrayAsync(token);
					if (code >= 400) { res = Result.ProtocolError; err = "HTTP/1.1 " + code + " " + reply.ReasonPhrase; }
				}
			}
			catch (OperationCanceledException) { res = Result.ConnectionError; err = "Request aborted"; }
			catch (Exception) { res = Result.ConnectionError; err = "Cannot connect to destination host"; }
			finally { message.Dispose(); }
			Host.Post(() => Finish(code, body, res, err));
			Host.EndWork();
		}

		void Finish(long code, byte[] body, Result res, string err)
		{
			if (isDone) return;
			responseCode = code;
			if (res != Result.ConnectionError && downloadHandler != null)
			{
				try { downloadHandler.Receive(body ?? new byte[0], res == Result.Success); }
				catch (Exception e) { res = Result.DataProcessingError; err = e.Message; }
			}
			result = res;
			error = err;
			operation.Complete();
		}

		public void Abort()
		{
			if (operation == null || isDone) return;
			cancel.Cancel();
		}

		public void Dispose()
		{
			Abort();
			downloadHandler?.Dispose();
			uploadHandler?.Dispose();
		}
	}
}
