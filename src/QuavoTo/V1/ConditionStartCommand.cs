/*
 * Opens an if block, holding its branches in script order, which are tried first to last, and the
 * end they all share.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo.V1
{
    public class ConditionStartCommand : CommandV1
    {
        public List<ConditionCommand> conditions = new List<ConditionCommand>();
        public ConditionEndCommand conditionEnd;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CONDITION START";
            return str;
        }
    }
}
