/*
 * One option of a choice menu. Its block follows it in the command list and ends at the next
 * option or at the shared choiceEnd.
 */
using UnityEngine;

namespace QuavoTo.V1
{
    public class ChoiceCommand : CommandV1
    {
        public string Text;
        public string Key;
        public ChoiceEndCommand choiceEnd;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CHOICE : " + Text + " ";
            // Key holds the @if text from the script, or NA when there is none.
            str += "KEY : " + (Key ?? "NA ");
            return str;
        }

        public override void Execute(CommandEngine engine)
        {
            if (engine == null)
            {
                return;
            }
            // Jumps to Id + 1, the first command of this option's block.
            GameManager.Instance.JumpCommand(Id + 1);
        }
    }
}
