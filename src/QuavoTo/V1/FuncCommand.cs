/*
 * Any statement the parser does not recognise: a name and its comma-split arguments, which the
 * runner passes to responders.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo.V1
{
    //関数コマンド
    public class FuncCommand : CommandV1
    {
        public string Name;
        public List<string> Args;

        public override void Execute(CommandEngine engine)
        {

        }

        /// <summary>
        /// Example output: ID : 5 play(a,b).
        /// </summary>
        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += Name + "(";
            int i = 0;
            foreach (var arg in Args)
            {
                if (i > 0)
                {
                    str += ",";
                }
                str += arg;
                i++;
            }
            str += ")";
            return str;
        }
    }
}
