/*
 * Gets the session token. Oauth posts the device UUID as a MessagePack array and reads the token
 * field from the MessagePack map in the reply. It stores the token and calls cbSuccess, or calls
 * cbFailed. OauthRequest starts that coroutine on this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.Networking;

namespace QuavoTo
{
	/// <summary>
	/// Server session: POST NetworkDefine.GetOauthURL() with [uuid] gives {"token": str},
	/// the bearer token ApiManager sends with every request.
	/// </summary>
	public class NetworkManager : SingletonMonoBehaviour<NetworkManager>
	{
		public string Token { get; private set; }

		public void OauthRequest(Action cbSuccess = null, Action cbFailed = null)
		{
			StartCoroutine(Oauth(cbSuccess, cbFailed));
		}

		IEnumerator Oauth(Action cbSuccess, Action cbFailed)
		{
			// The request body is a one-element array holding the device UUID.
			var request = new List<MessagePackObject> { DeviceUtil.GetOrCreateUUID() };
			var body = MessagePackSerializer.Get<MessagePackObject>().PackSingleObject(new MessagePackObject(request));
			using (var www = new UnityWebRequest(NetworkDefine.GetOauthURL(), "POST"))
			{
				www.uploadHandler = new UploadHandlerRaw(body) { contentType = "application/x-msgpack" };
				www.downloadHandler = new DownloadHandlerBuffer();
				yield return www.SendWebRequest();

				string token = null;
				if (www.result == UnityWebRequest.Result.Success)
				{
					try
					{
						// A malformed reply or a missing key throws; the exception is logged and
						// leaves token null.
						token = Unpacking.UnpackObject(www.downloadHandler.data).Value.AsDictionary()["token"].AsString();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				// A failed request, a parse error and an empty token are all handled as failure.
				if (string.IsNullOrEmpty(token))
				{
					Debug.LogWarningFormat("oauth failed: {0}", www.error);
					if (cbFailed != null) cbFailed();
				}
				else
				{
					// Token changes only on success, so a failed request keeps the previous token.
					Token = token;
					if (cbSuccess != null) cbSuccess();
				}
			}
		}
	}
}
