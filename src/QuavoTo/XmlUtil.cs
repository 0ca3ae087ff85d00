using System.IO;
using System.Xml.Serialization;

namespace QuavoTo
{
	public static class XmlUtil
	{
		/// <summary>
		/// XML を T に読む。壊れた XML は例外を投げる
		/// </summary>
		public static T DeserializeXml<T>(string xml)
		{
			using (var reader = new StringReader(xml.TrimStart('\uFEFF')))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}
	}
}
