using UnityEngine;
using System.Collections.Generic;

namespace QuavoTo{
[ExecuteInEditMode]
public class ModalNews : GNUIModal
{
	[SerializeField]
	WebViewObject WebView;
	[SerializeField]
	GameObject Mirror;

	string Url = "http://google.co.jp/";

	Dictionary<string,System.Action> OnLoadEvents = new Dictionary<string, System.Action>();

	void OnEnable ()
	{
	}

	void OnValidate ()
	{
	}

	void Start ()
	{
		Init ();
	}

	int lastWidth;

	bool initiated = false;

	public override void Init ()
	{
		if (initiated) {
			return;
		}
		initiated = true;
		base.Init ();
		WebView.Init (
			cb: OnCall,
			http: true,
			err: err => { 
				OnLoadEvents.Clear ();
				Mirror.transform.localScale = Vector3.one;
				WebView.SetVisibility (true);
			},
			ld: OnLoad
            
		);

		WebView.LoadURL (Url);
		int width = Screen.width, height = Screen.height;
		WebView.SetMargins (width / 8, height / 6, width / 8, height / 6);
		WebView.SetVisibility (true);

		WebView.EvaluateJS (@"
                  window.Unity = {
                    call: function(msg) {
                      window.location = 'unity:' + msg;
                    }
                  }
                ");
	}

	public static void SetRect (RectTransform trs, float left, float top, float right, float bottom)
	{
		trs.offsetMin = new Vector2 (left, bottom);
		trs.offsetMax = new Vector2 (-right, -top);
	}

	public void RefreshSize ()
	{
#if UNITY_EDITOR
		if (!Application.isPlaying) {
			return;
		}
#endif

		int width = Screen.width, height = Screen.height;
		WebView.SetMargins (width / 8, height / 6, width / 8, height / 6);

		SetRect (Mirror.GetComponent<RectTransform> (), width / 8, height / 6, width / 8, height / 6);
	}

	public override void ExecuteAfterOneFrame ()
	{
		base.ExecuteAfterOneFrame ();

		lastWidth = Screen.width;
	}

	public void OnOk() {
		Hide ();
	}

	void Update ()
	{
		if (lastWidth != Screen.width) {
			lastWidth = Screen.width;
			RefreshSize ();
		}
	}

	void OnLoad (string url)
	{

		if (OnLoadEvents.ContainsKey (url)) {
			OnLoadEvents [url] ();
			OnLoadEvents.Remove (url);
		}
	}

	void OnCall (string message)
	{
		var mess = message.Split (':');
		if (mess [0] == "openNotice") {
			WebView.SetVisibility (false);
			iTween.ScaleTo (
				Mirror.gameObject,
				iTween.Hash (
					"scale", Vector3.zero,
					"time", 0.5f,
					"oncomplete", new System.Action (() => {
						var loadUrl = NetworkDefine.GetAssetURL() + "newscont/" + mess[1] + "/content.html";
						OnLoadEvents.Add (loadUrl, () => {
							iTween.ScaleTo (
								Mirror.gameObject,
								iTween.Hash (
									"scale", Vector3.one,
									"time", 0.5f,
									"oncomplete", new System.Action (() => {
										WebView.SetVisibility (true);
									})
								)
							);
						});

						WebView.LoadURL (loadUrl);
					}
					)
				)
			);

		}
	}

    public static void Show()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
        {
            GameUIManager.ShowModal<ModalNews>(ModalName.MODAL_NEWS);
        } else {
            UIManager.ShowModal<ModalNews>(ModalName.MODAL_NEWS);
        }
    }
}
}
