/*
 * A script clear statement; the runner resets scene state when it reaches it.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ClearCommand : CommandV1
    {
        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CLEAR";
            return str;
        }
    }
}
