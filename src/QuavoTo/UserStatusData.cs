/*
 * User status received from the server: points, tickets, ruby, language, seconds until the next
 * ticket, email and identifier. It is filled from a MessagePack map. The binary form stores only
 * the four counters after a version 1 header; `NextTicketTimeStamp`, `email` and `identifier` are
 * not written, so after `Read` they keep their current values.
 */
using System;
using MsgPack;
using System.IO;

namespace QuavoTo
{
    /// <summary>
    /// ユーザーステータスデータ
    /// </summary>

    public class UserStatusData
    {
        public UserStatusData() { }

        #region public member
        public int Point;

        /// <summary>
        /// 現在チケット枚数
        /// </summary>
        public int TicketNum;

        /// <summary>
        /// 涙石数
        /// </summary>
        public int Ruby;

        /// <summary>
        /// 言語ID
        /// </summary>
        public int LanguageId;

        /// <summary>
        /// チケット復活まで必要なTimeSpan(秒)
        /// </summary>
        public int NextTicketTimeStamp;

        /// <summary>
        /// メールアドレス
        /// </summary>
        public string email;

        /// <summary>
        /// ID
        /// </summary>
        public string identifier;
        #endregion

        /// <summary>
        /// チケット復活まで必要なTimeSpan
        /// </summary>
        internal TimeSpan nextTicketTimeStamp
        {
            // Converts the stored whole seconds; for example, 90 becomes 00:01:30.
            get { return TimeSpan.FromSeconds(NextTicketTimeStamp); }
        }

        /// <summary>
        /// Keys other than the seven handled ones are ignored, and missing keys leave ints at 0 and
        /// strings at null. The server key "free_ticket_time_stamp" fills `NextTicketTimeStamp`.
        /// </summary>
        public static UserStatusData Unpack(MessagePackObject obj)
        {
            var userStatus = new UserStatusData();

            var objs = obj.AsDictionary();
            foreach (var kvp in objs)
            {
                var key = kvp.Key.AsString();
                var val = kvp.Value;

                if (string.Equals("point", key)) { userStatus.Point = val.AsInt32(); }
                else if (string.Equals("ticket", key)) { userStatus.TicketNum = val.AsInt32(); }
                else if (string.Equals("ruby", key)) { userStatus.Ruby = val.AsInt32(); }
                else if (string.Equals("lang", key)) { userStatus.LanguageId = val.AsInt32(); }
                else if (string.Equals("free_ticket_time_stamp", key)) { userStatus.NextTicketTimeStamp = val.AsInt32(); }
                else if (string.Equals("email", key)) { userStatus.email = val.AsString(); }
                else if (string.Equals("identifier", key)) { userStatus.identifier = val.AsString(); }
            }
            return userStatus;
        }


        /// <summary>
        /// Written as the first int of the binary form and checked by `Read`.
        /// </summary>
        private const int Version = 1;

        /// <summary>
        /// The layout is version, `Point`, `TicketNum`, `Ruby`, `LanguageId`: five ints, and `Read`
        /// must keep the same order.
        /// </summary>
        internal void Write(BinaryWriter writer)
        {
            //バージョン
            writer.Write(Version);

            writer.Write(this.Point);
            writer.Write(this.TicketNum);
            writer.Write(this.Ruby);
            writer.Write(this.LanguageId);
        }

        internal void Read(BinaryReader reader)
        {
            var version = reader.ReadInt32();
            // Any version other than 1 throws before a field is assigned, so the object keeps its
            // previous values.
            if (version != Version) { throw new Exception("unkown version"); }

            this.Point = reader.ReadInt32();
            this.TicketNum = reader.ReadInt32();
            this.Ruby = reader.ReadInt32();
            this.LanguageId = reader.ReadInt32();
        }
    }
}
