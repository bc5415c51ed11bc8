/*
 * Plain data holder pairing a tag id, task id and tag value.
 */
namespace Miverio.IA.Client.Controls
{
    public class TagAndApplyTuple
    {
        public string tagId { get; set; }

        public string taskId { get; set; }

        public string TagValue { get; set; }
    }
}
