using System;
using System.IO;

namespace QuavoTo
{
	/// <summary>
	/// 分析データ 1 件。type は AnalyticsData の読み込みで型を選ぶ名前
	/// </summary>
	[Serializable]
	public abstract class AnalyticsDataBase
	{
		public abstract string type { get; }

		// 1 件ごとの一意な ID
		public string id = Guid.NewGuid().ToString();

		internal abstract void Write(BinaryWriter writer);

		internal abstract void Read(BinaryReader reader);
	}
}
