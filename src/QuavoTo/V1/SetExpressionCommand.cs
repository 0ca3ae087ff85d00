/*
 * Holds an expression that the runner assigns into save data when it reaches this command live.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class SetExpressionCommand : CommandV1
    {
        public string Expression;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "SET EXPRESSION : " + Expression + " ";
            return str;
        }
    }
}
