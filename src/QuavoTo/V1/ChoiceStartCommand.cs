using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo.V1
{
    /// <summary>
    /// Opens a choice menu, holding its options in script order and the end they share; useObjects
    /// makes the runner pick by clicking canvas objects.
    /// </summary>
    public class ChoiceStartCommand : CommandV1
    {
        public bool useObjects;
        public bool looped;
        public List<ChoiceCommand> choices = new List<ChoiceCommand>();
        public ChoiceEndCommand choiceEnd;

        public override string ToString()
        {
            string str = "ID : " + Id + " ";

            str += "CHOICE START";
            return str;
        }
    }
}
