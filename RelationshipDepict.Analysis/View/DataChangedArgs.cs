using System.Collections.Generic;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Arguments of MessageTokens.RefreshurFromDataChanged: which kind of object the change is about.
    /// </summary>
    public class ImportComplatedArg
    {
        public enum ObjectEnum
        {
            WX
        }

        public ObjectEnum ObjectName { get; set; }
    }

    public class DeleteDataArg
    {
        public enum ObjectEnum
        {
            WX
        }

        public ObjectEnum ObjectName { get; set; }

        public List<string> ObjectValues { get; set; }
    }

    public class BingdingPersonArg
    {
        public enum ObjectEnum
        {
            WX
        }

        public ObjectEnum ObjectName { get; set; }

        public string ObjectValue { get; set; }

        public string PersonId { get; set; }

        public string PersonName { get; set; }
    }

    /// <summary>
    /// Sent when a relationship diagram is saved.
    /// </summary>
    public class DiagramSaveArg
    {
    }
}
