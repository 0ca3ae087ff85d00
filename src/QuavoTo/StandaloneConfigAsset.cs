/*
 * Exposes per-build settings through static getters that read the ScriptableObject from Resources;
 * when the asset is missing, each getter returns an empty string.
 */
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// ビルドごとの設定（Resources/Individual/config）。applicationIdentifier が空でなければ、そのパッケージのドラマ1本だけのアプリ
	/// </summary>
	public class StandaloneConfigAsset : ScriptableObject
	{
		public bool isPortrait = true;
		[SerializeField]
		private string m_ApplicationIdentifier = string.Empty;
		[SerializeField]
		private string m_IntroMovie = string.Empty;
		[SerializeField]
		private string m_BgmMenu = string.Empty;

		/// <summary>
		/// Calls Resources.Load on every access, and each getter below reads it twice, once for the
		/// null check and once for the field.
		/// </summary>
		static StandaloneConfigAsset Loaded
		{
			get { return Resources.Load<StandaloneConfigAsset>(ENGINE_V1_COMPONENT.INDIVIDUAL_CNF_FILE); }
		}

		public static string ApplicationIdentifier
		{
			get { return Loaded != null ? Loaded.m_ApplicationIdentifier : string.Empty; }
		}

		/// <summary>
		/// Resources の VideoClip のパス
		/// </summary>
		public static string introMovie
		{
			get { return Loaded != null ? Loaded.m_IntroMovie : string.Empty; }
		}

		/// <summary>
		/// Resources の AudioClip のパス
		/// </summary>
		public static string bgmMenu
		{
			get { return Loaded != null ? Loaded.m_BgmMenu : string.Empty; }
		}
	}
}
