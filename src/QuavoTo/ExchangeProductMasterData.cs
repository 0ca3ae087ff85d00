/*
 * Builds one exchange product record from a MessagePack map whose string keys name the fields;
 * Unpack is the only way data gets in, and it fills the properties by matching each key in turn.
 */
using UnityEngine;


namespace QuavoTo
{
    public class ExchangeProductMasterData
    {
        public ExchangeProductMasterData() {}

        //----- field -----

        // 商品ID
        public int AssetId { get; set; }
        // 商品グループID
        public int AssetGroupId { get; set; }
        // 商品数
        public int AssetNum { get; set; }
        public int ExchangeAssetGroupId { get; set; }
        public int ExchangeAssetNum { get; set; }
        // タイトル
        public string Title { get; set; }
        // 説明
        public string Description { get; set; }

        /// <summary>
        /// Keys are compared ordinally and case-sensitively; a key with no match is ignored and a
        /// missing key leaves its property at 0 or null, so a map of only asset_id and title yields
        /// AssetGroupId 0 and Description null.
        /// </summary>
        public static ExchangeProductMasterData Unpack(MsgPack.MessagePackObject obj)
        {
            var self = new ExchangeProductMasterData();
            // obj must be a map; a positional array is not accepted here, unlike the list-based
            // records.
            var dict = obj.AsDictionary();
            foreach(var pair in dict) {
                var key = pair.Key.AsString();
                var val = pair.Value;
                if (string.Equals("asset_id", key)) {
                    self.AssetId = val.AsInt32();

                } else if (string.Equals("asset_group_id", key)) {
                    self.AssetGroupId = val.AsInt32();

                } else if (string.Equals("asset_num", key)) {
                    self.AssetNum = val.AsInt32();

                } else if (string.Equals("ex_asset_group_id", key)) {
                    self.ExchangeAssetGroupId = val.AsInt32();

                } else if (string.Equals("ex_asset_num", key)) {
                    self.ExchangeAssetNum = val.AsInt32();

                } else if (string.Equals("title", key)) {
                    self.Title = val.AsString();

                } else if (string.Equals("desc", key)) {
                    self.Description = val.AsString();

                }
            }
            return self;
        }
    }
}
