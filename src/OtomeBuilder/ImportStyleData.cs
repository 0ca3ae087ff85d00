/*
 * Holds one style's id and name, both read as strings.
 */
using UnityEngine;
using System;

namespace OtomeBuilder
{
	[Serializable]
    public class ImportStyleData
    {
        public string StyleId;
        public string Name;
    }
}
