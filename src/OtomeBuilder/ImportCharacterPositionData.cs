/*
 * Serializable record of one standing position: a name, a scale and x/y values, each with a _pt
 * counterpart.
 */
using System;

namespace OtomeBuilder
{
	[Serializable]
	public class ImportCharacterPositionData
	{
		// 立ち位置ID
		public int position_id;
		public string name;
		public float scale;
		public float x;
		public float y;
		public float scale_pt;
		public float x_pt;
		public float y_pt;
	}
}
