/*
 * Builds a local purchase item from a fixed-position MessagePack array of eight elements: id, key,
 * type, drama, episode, chapter, ruby value and ticket value, in that order.
 */
using UnityEngine;


namespace QuavoTo
{
    public class LocalProductMasterData
    {
        public LocalProductMasterData() { }

        //----- field -----
        // id
        public int ID { get; set; }
        // key
        public string Key { get; set; }
        // 0:プラチナチケット購入
        // 1:ルビー購入
        // 2:プラチナチケット解放
        // 3:ルビー解放
        public int TypeID { get; set; }
        // ドラマID
        public int DramaId { get; set; }
        // エピソードID
        public int EpisodeId { get; set; }
        // チャプターID
        public int ChapterId { get; set; }
        //ドラマ解放ルビー値
        public int Rubies { get; set; }
        //ドラマ購入品、プラチナチケット値
        public int Tickets { get; set; }

        public static LocalProductMasterData Unpack(MsgPack.MessagePackObject Product)
        {
            // Order matters and nothing is looked up by name; an array shorter than eight throws,
            // and extra elements are ignored. Each initializer re-reads the array through AsList.
            return new LocalProductMasterData
            {
                ID         = Product.AsList()[0].AsInt32(),
                Key        = Product.AsList()[1].AsString(),
                TypeID     = Product.AsList()[2].AsInt32(),
                DramaId    = Product.AsList()[3].AsInt32(),
                EpisodeId  = Product.AsList()[4].AsInt32(),
                ChapterId  = Product.AsList()[5].AsInt32(),
                Rubies     = Product.AsList()[6].AsInt32(),
                Tickets    = Product.AsList()[7].AsInt32()
            };
        }
    }
}
