/*
 * Builds a language record from a MessagePack map, matching each string key to a property;
 * unrecognized keys are ignored and absent ones leave 0 or null.
 */
using UnityEngine;


namespace QuavoTo
{
    public class LanguageMasterData
    {
        public LanguageMasterData() {}

        //----- field -----
        public string Title { get; set; }
        public int LanguageId { get; set; }
        public string Version { get; set; }
        public string isoName { get; set; }

        public static LanguageMasterData Unpack(MsgPack.MessagePackObject obj)
        {
            var self = new LanguageMasterData();
            var dict = obj.AsDictionary();
            foreach(var pair in dict) {
                var key = pair.Key.AsString();
                // The map's "id" key fills LanguageId and "iso" fills isoName; comparison is
                // ordinal and case-sensitive, so "ID" would be skipped.
                if (string.Equals(key, "id")) {
                    self.LanguageId = pair.Value.AsInt32();
                } else if (string.Equals(key, "title")) {
                    self.Title = pair.Value.AsString();
                } else if (string.Equals(key, "version")) {
                    self.Version = pair.Value.AsString();
                } else if (string.Equals(key, "iso")) {
                    self.isoName = pair.Value.AsString();
                }
            }
            return self;
        }
    }
}
