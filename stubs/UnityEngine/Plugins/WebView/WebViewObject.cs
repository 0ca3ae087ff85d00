// Stands in for the web view plug-in's WebViewObject: a load prints "webview: <url>" on Host.Output and calls back "ld" on a later frame; nothing is shown.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	Callback onLoaded;

	public bool visibility { get; private set; }

	public void Init(Callback cb = null, Callback err = null, Callback ld = null, bool http = false)
	{
		onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		Host.Output.WriteLine("webview: " + url);
		Host.Post(() => { if (this) onLoaded?.Invoke(url); });
	}

	public void SetMargins(int left, int top, int right, int bottom) { }
	public void SetVisibility(bool v) { visibility = v; }
	public void EvaluateJS(string js) { }
}
