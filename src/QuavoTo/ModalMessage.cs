/*
 * Generic message box with a title, message text and OK and Cancel buttons, all configured from a
 * parameter dictionary. Show picks the in-game or out-of-game modal manager and then calls
 * Initialize with the parameters. One frame later Remap reads Data and wires the buttons. Each
 * button runs its optional callback, cbOk or cbCancel, and then hides the modal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace QuavoTo
{
public class ModalMessage : GNUIModal
{
	const string LBL_TITLE = "title";
	const string LBL_MESSAGE = "message";
	const string BTN_OK = "ok";
	const string BTN_CANCEL = "cancel";
	const string BTN_BLOCK = "block";
	bool canBeClosed = false;

	public override void Remap ()
	{
		// Nothing to configure until Initialize has supplied parameters.
		if (Data == null) {
			return;
		}

		var title = transform.Child<Text>(LBL_TITLE, true);
		if (title != null)
		{
			title.SetText(Data.GetValueOrDefault(LBL_TITLE)?.ToString());
		}
		// The title object stays visible only when it ends up with text.
		title?.gameObject.SetActive(!string.IsNullOrEmpty(title?.text));


		// Only an explicit true lets the backdrop close the box, and closing that way counts as a
		// cancel.
		if (Data.ContainsKey("canBeClosed") && (bool)Data["canBeClosed"])
		{
			canBeClosed = (bool)Data["canBeClosed"];
			transform.Child<Button>(BTN_BLOCK, true)?.onClick.AddListener(delegate {
				(Data.GetValueOrDefault("cbCancel") as System.Action)?.Invoke();
				Hide();
			});
		}

		var message = transform.Child<Text>(LBL_MESSAGE, true);
		if (message != null) {
			message.SetText(Data.GetValueOrDefault(LBL_MESSAGE)?.ToString());
		}

		transform.Child<Button>(BTN_OK, true)?.onClick.AddListener(delegate
		{
			(Data.GetValueOrDefault("cbOk") as System.Action)?.Invoke();
			Hide();

		});

		// The Cancel button is shown only when a non-null cbCancel was given, so a message with
		// just cbOk has a single button.
		transform.Child<Button> (BTN_CANCEL, true)?.gameObject.SetActive(Data.ContainsKey("cbCancel") && Data["cbCancel"] != null);
		transform.Child<Button> (BTN_CANCEL, true)?.onClick.AddListener(delegate {
			(Data.GetValueOrDefault("cbCancel") as System.Action)?.Invoke();
			Hide();
		});
	}
	public override void ExecuteAfterOneFrame ()
	{
		base.ExecuteAfterOneFrame ();
		Remap ();
	}

	public static ModalMessage Show(IDictionary<string, object> param)
	{
        ModalMessage modal;
        if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
        {
            modal = GameUIManager.ShowModal<ModalMessage>(ModalName.MODAL_MESSAGE).GetComponent<ModalMessage>();
        } else {
            modal = UIManager.ShowModal<ModalMessage>(ModalName.MODAL_MESSAGE).GetComponent<ModalMessage>();
        }
		modal.Initialize(param);
		return modal;
	}

	/// <summary>
	/// Builds the same keys Remap reads; a null callback still leaves its key present.
	/// </summary>
	public static ModalMessage Show(string message, string title, Action cbOk = null, Action cbCancel = null) {
		IDictionary<string, object> param = new Dictionary<string,object> ();
		param.Add (LBL_MESSAGE, message);
		param.Add (LBL_TITLE, title);
		param.Add ("cbOk", cbOk);
		param.Add ("cbCancel", cbCancel);

        ModalMessage modal;
        if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
        {
            modal = GameUIManager.ShowModal<ModalMessage>(ModalName.MODAL_MESSAGE).GetComponent<ModalMessage>();
        } else {
            modal = UIManager.ShowModal<ModalMessage>(ModalName.MODAL_MESSAGE).GetComponent<ModalMessage>();
        }
		modal.Initialize(param);
		return modal;
	}

	public static ModalMessage Show(string message, System.Action cbOk = null, System.Action cbCancel = null) {
		// Passing an empty title makes Remap hide the title object.
		return Show (message, string.Empty, cbOk, cbCancel);
	}
}
}
