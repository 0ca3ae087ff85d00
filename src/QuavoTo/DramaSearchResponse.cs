using System.Collections.Generic;
using System.Linq;
using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// The drama search request's reply (020005): the dramas found.
	/// </summary>
	public class DramaSearchResponse
	{
		public List<SimpleDramaMasterData> DramaList { get; set; }

		public static DramaSearchResponse Unpack(MessagePackObject obj)
		{
			return new DramaSearchResponse { DramaList = obj.AsList().Select(SimpleDramaMasterData.Unpack).ToList() };
		}
	}
}
