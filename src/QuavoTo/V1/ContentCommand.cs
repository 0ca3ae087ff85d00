/*
 * One line of displayed text with an optional speaker name; an empty name prints as NARRATOR in
 * ToString.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ContentCommand : CommandV1
    {
        public string NickName;
        public string Text;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            if (string.IsNullOrEmpty(NickName))
            {
                str += "NARRATOR:";
            }
            else
            {
                str += NickName + ":";
            }
            str += Text;
            return str;
        }

        /// <summary>
        /// Left empty because the runner passes text to responders and waits for input itself.
        /// </summary>
        public override void Execute(CommandEngine engine)
        {
        }
    }
}
