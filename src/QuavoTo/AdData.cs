/*
 * Holds one advertised entry built by the ad-list response parser. AtList starts empty so that
 * parsed "at" strings can be appended directly.
 */
using System;
using System.Collections.Generic;

namespace QuavoTo {
	/// <summary>
	/// 広告データ
	/// </summary>
	[Serializable]
	public class AdData {
		public string Url { get; set; }
		public string Image { get; set; }
		public string PackageName { get; set; }
		public int Weight { get; set; }
		public List<string> AtList { get; set; }

		public AdData() {
			AtList = new List<string>();
		}
	}
}
