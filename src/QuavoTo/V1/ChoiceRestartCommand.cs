/*
 * Sends the runner back to choiceStart, the enclosing choice menu, which is null when there was
 * none.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ChoiceRestartCommand : CommandV1
    {
        public ChoiceStartCommand choiceStart;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CHOICE RESTART";
            return str;
        }
    }
}
