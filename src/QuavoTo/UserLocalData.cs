/*
 * Per-device settings and progress flags, kept in private serialized fields and exposed through
 * properties. They cover volumes, dialog options, language, review and login timestamps, the last
 * played drama and episode, and the list of dramas downloaded ahead of time. `ToJson` and
 * `FromJson` use LitJson and report failure with a false return and an empty or null output
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// 端末ごとのユーザーデータ
	/// </summary>
	[Serializable]
	public class UserLocalData
	{
		/// <summary>
		/// The volume, alpha and speed fields keep their initializer values (1.0, 0.7 and 0.5); the
		/// constructor resets only the fields set here.
		/// </summary>
		public UserLocalData()
		{
			this.downloadFirstList = new List<int>();
			this.inGameFlg = false;
			this.lastPlayedDramaId = 0;
			this.LastPlayedEpisodeId = 0;
			this.lastPopupReviewAt = 0;
			this.defaultName = string.Empty;
		}

		[SerializeField] double lastLoginAt;
		[SerializeField] double lastPopupReviewAt;
		[SerializeField] bool isReviewed;
		[SerializeField] bool isPlayed;
		[SerializeField] bool useDev = false;
		[SerializeField] string defaultName = string.Empty;
		[SerializeField] bool isChoiced = false;
		[SerializeField] bool inGameFlg;
		[SerializeField] float mainVolume = 1.0f;
		[SerializeField] float bgmVolume = 1.0f;
		[SerializeField] float voiceVolume = 1.0f;
		[SerializeField] float sfxVolume = 1.0f;
		[SerializeField] float dialogBoxAlpha = 0.7f;
		[SerializeField] float autoDialogSpeed = 0.5f;
		[SerializeField] string langCode;
		[SerializeField] bool langCodeFirstSelection = false;
		[SerializeField] private int lastPlayedEpisodeId;
		[SerializeField] List<int> downloadFirstList;
		[SerializeField] private int lastPlayedDramaId;

		#region public member
		public double LastLoginAt
		{
			get { return lastLoginAt; }
			set { lastLoginAt = value; }
		}
		public double LastPopupReviewAt
		{
			get { return lastPopupReviewAt; }
			set { lastPopupReviewAt = value; }
		}

		/// <summary>	
		/// 評価確認ポップアップを触ったかどうか（選択肢をしたかどうかではない）	
		/// </summary>	
		public bool IsReviewed
		{
			get { return this.isReviewed; }
			set { this.isReviewed = value; }
		}

		public bool IsPlayed
		{
			get { return this.isPlayed; }
			set { this.isPlayed = value; }
		}

		public bool UseDev
		{
			// Reports true only in a debug build, even when the stored flag is true.
			get { return useDev && Debug.isDebugBuild; }
			set { useDev = value; }
		}

		public string DefaultName
		{
			get { return defaultName; }
			set { defaultName = value; }
		}

		public bool IsChoiced
		{
			get { return isChoiced; }
			set { isChoiced = value; }
		}

		public bool InGame
		{
			get { return inGameFlg; }
			set { inGameFlg = value; }
		}

		public float MainVolume
		{
			get { return mainVolume; }
			set { mainVolume = value; }
		}

		public float BGMVolume
		{
			get { return bgmVolume; }
			set { bgmVolume = value; }
		}

		public float VoiceVolume
		{
			get { return voiceVolume; }
			set { voiceVolume = value; }
		}

		public float SFXVolume
		{
			get { return sfxVolume; }
			set { sfxVolume = value; }
		}

		public float DialogBoxAlpha
		{
			get { return dialogBoxAlpha; }
			set { dialogBoxAlpha = value; }
		}
		
		public float AutoDialogSpeed
		{
			get { return autoDialogSpeed; }
			set { autoDialogSpeed = value; }
		}
		
		public string LangCode
		{
			get { return langCode; }
			set { langCode = value; }
		}

		public bool LangCodeFirstSelection
		{
			get { return langCodeFirstSelection; }
			set { langCodeFirstSelection = value; }
		}

		public int LastPlayedEpisodeId
		{
			get { return lastPlayedEpisodeId; }
			set { lastPlayedEpisodeId = value; }
		}
		
		/// <summary>
		/// 先行ダウンロードしたものリスト
		/// </summary>
		public List<int> DownloadFirstList
		{
			get => downloadFirstList;
			set => downloadFirstList = value;
		}

		public int LastPlayedDramaId
		{
			get { return lastPlayedDramaId; }
			set { lastPlayedDramaId = value; }
		}

		public bool IsDownloadFirst(int dramaId)
		{
			// A linear scan over the list; it throws if the list has been set to null.
			return downloadFirstList.Any(v => v == dramaId);
		}

		/// <summary>
		/// Adds the id only when it is absent and the flag is true, and removes it only when it is
		/// present and the flag is false. Repeated calls therefore never create duplicates, though
		/// the public setter can still assign a list that has them.
		/// </summary>
		public void SetDownloadFirstFlg(int dramaId, bool flg)
		{
			if (this.IsDownloadFirst(dramaId) && !flg)
			{
				this.downloadFirstList.Remove(dramaId);
			}
			else if(!this.IsDownloadFirst(dramaId) && flg)
			{
				this.downloadFirstList.Add(dramaId);
			}
		}

		#endregion

		#region JSON

		public bool ToJson(out string json)
		{
			try
			{
				// These exporters are registered on the global `JsonMapper` on every call, so they
				// also affect any later LitJson export in the process. Floats are written as
				// doubles and decimals as strings.
				JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
				JsonMapper.RegisterExporter<decimal>((obj, writer) => writer.Write(Convert.ToString(obj)));
				json = JsonMapper.ToJson(this);
				return true;
			}
			catch (Exception)
			{
				json = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// JSON numbers arrive as double, so this converts them to float for the volume and alpha
		/// fields.
		/// </summary>
		private static ImporterFunc<double, float> floatImporter = (v) => Convert.ToSingle(v);

		public static bool FromJson(string json, out UserLocalData uld)
		{
			try
			{
				JsonMapper.RegisterImporter(floatImporter);
				// Registers a second double-to-float conversion of the same kind right after the
				// cached one.
				JsonMapper.RegisterImporter<double, float>((v) => Convert.ToSingle(v));
				uld = JsonMapper.ToObject<UserLocalData>(json);
				return true;
			}
			catch (Exception)
			{
				uld = null;
				return false;
			}
		}
		#endregion
	}
}
