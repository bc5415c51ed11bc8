/*
 * Declares packing a chart into a zip under a folder and reading a serialized chart back from a
 * zip path or raw bytes.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface ISerializeManager
    {
        string GetMapZip(string chartId, string foldPath);

        ThinkingChartSerializeDto GetChartDeserialize(string zipPath);
        ThinkingChartSerializeDto GetChartDeserializeByByte(byte[] bytes);
    }
}
