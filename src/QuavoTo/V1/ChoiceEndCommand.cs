/*
 * Closes a choice block; Clear tells the runner to reset scene state when it reaches it.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ChoiceEndCommand : CommandV1
    {
        public bool Clear;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CHOICE END";
            if (Clear)
            {
                str += "(CLEAR)";
            }
            return str;
        }
    }
}
