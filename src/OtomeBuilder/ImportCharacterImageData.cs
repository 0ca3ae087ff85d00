/*
 * One character image entry: its image path, expression and style ids, position, scale and display
 * layer. Its ids are ints, while the expression and style tables key their ids as strings.
 */
using UnityEngine;
using System;

namespace OtomeBuilder
{
	[Serializable]
    public class ImportCharacterImageData
    {
		// キャラファイル
		[SerializeField]
		public string image;

		// 表情ID
		[SerializeField]
		public int expression_id;

        // Style ID
		[SerializeField]
		public int style_id;

        // 拡大率
		[SerializeField]
        public float scale;
		
		// X座標
		[SerializeField]
		public float x;
		
		// Y座標
		[SerializeField]
		public float y;
		
		// 表示レイヤー
		[SerializeField]
		public int layer;
	}
}
