/*
 * Builds one character's master data from a property-list dictionary. LoadFromPlistHash starts
 * with empty lists, then walks the table's keys and casts each known entry into its field. It
 * turns the image array into image records, the expression and style tables into id/name pairs,
 * and the positions table into position records. Unknown keys are ignored, and a value whose type
 * differs from the cast throws InvalidCastException. GetCharacterKey returns the explicit key, or
 * one derived from the nickname.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace OtomeBuilder
{
	[Serializable]
    public class ImportCharacterMasterData
    {
		// ID
		[SerializeField]
		public int Id;

		// パーソナルネーム
		[SerializeField]
		public string NickName;

		// キャラクター識別名
		[SerializeField]
		public string CharacterKey;

		// 主人公かどうか
		[SerializeField]
		public bool IsMySelf;

		// 表情マスタデータリスト.
		[SerializeField]
		public List<ImportExpressionData> Expressions;

		// スタイルマスタデータリスト.
		[SerializeField]
		public List<ImportStyleData> Styles;

		// イメージリスト.
		[SerializeField]
		public List<ImportCharacterImageData> ImageList;

		// 立ち位置リスト.
		[SerializeField]
		public List<ImportCharacterPositionData> PositionList;

        public ImportCharacterMasterData()
        {
        }
		
		public string GetCharacterKey()
		{
			// Example: with no CharacterKey and NickName " Ann Lee ", the key is "Ann_Lee";
			// full-width spaces become underscores too. In this case NickName must not be null, or
			// Trim throws.
			if (string.IsNullOrEmpty (CharacterKey)) {
				string key = NickName.Trim ();
				key = key.Replace (" ", "_");
				key = key.Replace ("　", "_");
				return key;
			} else {
				return CharacterKey;
			}
		}

		public static ImportCharacterMasterData LoadFromPlistHash(Hashtable ht)
		{
			// Every list starts empty, so a table lacking any of these keys still yields non-null
			// lists.
			var data = new ImportCharacterMasterData();

			// 画像リストを作成
			data.ImageList = new List<ImportCharacterImageData> ();
			data.PositionList = new List<ImportCharacterPositionData> ();
			data.Expressions = new List<ImportExpressionData>();
			data.Styles = new List<ImportStyleData>();

			// Keys are compared with object.Equals against string literals, so a non-string key
			// matches nothing and is skipped. Entries are handled in whatever order the Hashtable
			// enumerates them.
			foreach (object key in ht.Keys) 
			{
				if(object.Equals(key, "characterId"))
				{
					// The (int) cast unboxes, so the value must be a boxed int exactly; a long or
					// double throws. The float and bool fields below follow the same rule.
					data.Id = (int)ht[key];
				}
				else if(object.Equals(key, "characterImages"))
				{
					ArrayList imageList = (ArrayList)ht[key];
					// Every array element must be a Hashtable. Fields missing from an image record
					// keep their defaults of 0 or null.
					foreach(Hashtable imageHash in imageList)
					{
						ImportCharacterImageData imageData = new ImportCharacterImageData();
						foreach (object imageHashKey in imageHash.Keys) 
						{
							if(object.Equals(imageHashKey, "expression"))
							{
								imageData.expression_id = (int)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "imagePath"))
							{
								imageData.image = (string)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "style"))
							{
								imageData.style_id = (int)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "x"))
							{
								imageData.x = (float)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "y"))
							{
								imageData.y = (float)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "scale"))
							{
								imageData.scale = (float)imageHash[imageHashKey];
							}
							else if(object.Equals(imageHashKey, "layer"))
							{
								imageData.layer = (int)imageHash[imageHashKey];
							}
						}
						// The record is added even if none of its keys matched.
						data.ImageList.Add(imageData);
					}
				}
				else if(object.Equals(key, "expressions"))
				{
					// In this table the keys are the ids and the values are the names, and both
					// must be strings.
					Hashtable expressions = (Hashtable)ht[key];
					foreach(object expressionsKey in expressions.Keys)
					{
						ImportExpressionData expression = new ImportExpressionData();
						expression.ExpressionId = (string)expressionsKey;
						expression.Name = (string)expressions[expressionsKey];
						data.Expressions.Add(expression);
					}
				}
				else if(object.Equals(key, "myself"))
				{
					data.IsMySelf = (bool)ht[key];
				}
				else if(object.Equals(key, "nickName"))
				{
					data.NickName = (string)ht[key];
				}
				else if(object.Equals(key, "characterKey"))
				{
					data.CharacterKey = (string)ht[key];
				}
				else if(object.Equals(key, "positions"))
				{
					Hashtable positions = (Hashtable)ht[key];
					foreach(object positionKey in positions.Keys)
					{
						ImportCharacterPositionData position = new ImportCharacterPositionData();
						// Position keys are strings holding integers, so "2" becomes position_id
						// 2; a non-numeric key throws FormatException.
						position.position_id = int.Parse((string)positionKey);
						Hashtable positionHash = (Hashtable)positions[positionKey];
						foreach(object positionHashKey in positionHash.Keys)
						{
							if(object.Equals(positionHashKey, "scale"))
							{
								position.scale = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "x"))
							{
								position.x = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "y"))
							{
								position.y = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "scale-pt"))
							{
								position.scale_pt = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "x-pt"))
							{
								position.x_pt = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "y-pt"))
							{
								position.y_pt = (float)positionHash[positionHashKey];
							}
							else if(object.Equals(positionHashKey, "name"))
							{
								position.name = (string)positionHash[positionHashKey];
							}
						}
						data.PositionList.Add(position);
					}
				}
				else if(object.Equals(key, "styles"))
				{
					// Styles are read the same way as expressions: string id keys mapped to string
					// names.
					Hashtable styles = (Hashtable)ht[key];
					foreach(object stylesKey in styles.Keys)
					{
						ImportStyleData style = new ImportStyleData();
						style.StyleId = (string)stylesKey;
						style.Name = (string)styles[stylesKey];
						data.Styles.Add(style);
					}
				}
			}
			
			return data;
		}
    }
}
