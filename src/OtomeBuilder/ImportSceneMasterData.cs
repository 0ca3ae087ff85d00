/*
 * An empty serializable record type with no members.
 */
using System;

namespace OtomeBuilder
{
	[Serializable]
	public class ImportSceneMasterData
	{
	}
}
