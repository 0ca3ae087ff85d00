/*
 * Text-input modal configured through Data: title, message, placeholder, default value, OK
 * callback, validator, and whether cancelling may close it. Init reads those keys, falling back to
 * empty strings, null delegates and allowHide true. It keeps m_text in step with the field and
 * re-validates on every change, so OK is enabled only when the validator accepts the text or when
 * no validator is given. OK hands the current text to the callback and then hides. The block
 * button cancels, which hides only when allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QuavoTo
{
	public class ModalInput : GNUIModal
	{
		[SerializeField]
		private Text m_title = null;
		[SerializeField]
		private Text m_message = null;
		[SerializeField]
		private InputField m_inputField = null;
		[SerializeField]
		private Button m_okButton = null;
		private Button BtnBlock;

		private const string BTN_BLOCK = "block";

		private string m_text = string.Empty;
		private bool allowHide = true;
		private Action<string> cbOK;
		private Func<string, bool> validateFunc;

		public override void Init()
		{
			base.Init();
			string title = string.Empty;
			string message = string.Empty;
			string placeholder = string.Empty;
			string defaultValue = string.Empty;
			// With no serialized OK button, Remap looks all four widgets up by child name.
			if (m_okButton == null)
			{
				Remap();
			}

			if (Data != null)
			{
				// Each key is optional, and a value of the wrong type fails at its cast.
				title = Data.ContainsKey("title") ? (string)Data["title"] : string.Empty;
				message = Data.ContainsKey("message") ? (string)Data["message"] : string.Empty;
				placeholder = Data.ContainsKey("placeholder") ? (string)Data["placeholder"] : string.Empty;
				defaultValue = Data.ContainsKey("defaultValue") ? (string)Data["defaultValue"] : string.Empty;
				cbOK = Data.ContainsKey("cbOk") ? (Action<string>)Data["cbOk"] : null;
				validateFunc = Data.ContainsKey("validateFunc") ? (Func<string, bool>)Data["validateFunc"] : null;
				allowHide = Data.ContainsKey("allowHide") ? (bool)Data["allowHide"] : true;
			}

			m_text = defaultValue;
			m_title.SetText(title);
			m_message.SetText(message);
			m_inputField.placeholder.GetComponent<Text>().text = placeholder;
			m_inputField.onValueChanged.AddListener((str) =>
			{
				m_text = m_inputField.text;
				ValidateInputField();
			});
			// Validation is called explicitly after setting the text, so OK already reflects the
			// default value even when setting the text raises no change event.
			m_inputField.text = defaultValue;
			ValidateInputField();

			BtnBlock = transform.Child<Button>(BTN_BLOCK, true);

			if (BtnBlock)
				BtnBlock.onClick.AddListener(OnCancel);

			// The title object is hidden when its text is empty, for example when Show is called
			// without a title.
			m_title.gameObject.SetActive(!string.IsNullOrEmpty(m_title.text));
		}

		private void ValidateInputField()
		{
			if (validateFunc != null)
			{
				// The validator sees m_text, which the change listener updates before each call.
				if (validateFunc(m_text))
				{
					m_okButton.interactable = true;
				}
				else
				{
					m_okButton.interactable = false;
				}
			}
			else
			{
				m_okButton.interactable = true;
			}
		}

		public void OnOk()
		{
			if (cbOK != null)
			{
				cbOK(m_text);
			}
			// Hide runs whether or not a callback was given; the OK path ignores allowHide.
			Hide();
		}

		public void OnCancel()
		{
			if (allowHide)
			{
				Hide();
			}
		}

		public void Remap()
		{
			GenericBtnsMap();
			// First() throws if no child has the exact name, so every widget name is required.
			m_okButton = gameObject.GetComponentsInChildren<Button>(true).First(e => e.name == "m_okButton");
			m_okButton.onClick.AddListener(() =>
			{
				OnOk();
			});
			m_title = gameObject.GetComponentsInChildren<Text>(true).First(e => e.name == "m_title");
			m_message = gameObject.GetComponentsInChildren<Text>(true).First(e => e.name == "m_message");
			m_inputField = gameObject.GetComponentsInChildren<InputField>(true).First(e => e.name == "m_inputField");
		}

		public static void Show(IDictionary<string, object> paramList = null, Action<IDictionary<string, object>> callback = null, bool hideOthers = true)
		{
			if (GameManager.Instance.IsInGame)
			{
				GameUIManager.ShowModal<ModalInput>(ModalName.MODAL_INPUT, paramList, callback, hideOthers);
			}
			else
			{
				UIManager.ShowModal<ModalInput>(ModalName.MODAL_INPUT, paramList, callback, hideOthers);
			}
		}

		/// <summary>
		/// Wraps the arguments into the same keys Init reads; no validator is passed, so OK is
		/// always enabled, and allowHide keeps its default of true.
		/// </summary>
		public static void Show(string message, string title = "", string defaultValue = "", Action<string> onFinish = null, bool hideOthers = true)
		{
			Dictionary<string, object> param = new Dictionary<string, object>() {
				{"title", title},
				{"message", message},
				{"defaultValue", defaultValue},
				{"cbOk", onFinish},
			};
			Show(param, null, hideOthers);
		}
	}
}
