using System.Collections.Generic;
using System.Linq;
using MsgPack;

namespace QuavoTo
{
	/// <summary>
	/// The drama resource request's reply (020002): one record per requested hash, in order.
	/// </summary>
	public class DramaResourceResponse
	{
		public List<DramaResourceMasterData> resources;

		public static DramaResourceResponse Unpack(MessagePackObject obj)
		{
			return new DramaResourceResponse { resources = obj.AsList().Select(DramaResourceMasterData.Unpack).ToList() };
		}
	}
}
