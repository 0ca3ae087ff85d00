/*
 * Pairs an expression's id with its name, both read as strings.
 */
using UnityEngine;
using System;

namespace OtomeBuilder
{
	[Serializable]
    public class ImportExpressionData
    {
        public string ExpressionId;
        public string Name;
    }
}
