/*
 * One branch of an if. Its Expression is checked against save data, and its block follows it up to
 * the next branch or conditionEnd.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ConditionCommand : CommandV1
    {
        public string Expression;
        public ConditionEndCommand conditionEnd;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CONDITION : " + Expression + " ";
            return str;
        }

        public override void Execute(CommandEngine engine)
        {
            if (engine == null)
            {
                return;
            }
            // Jumps to Id + 1, the first command of this branch.
            GameManager.Instance.JumpCommand(Id + 1);
        }
    }
}
