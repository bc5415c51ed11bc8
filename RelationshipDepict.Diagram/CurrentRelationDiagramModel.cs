/*
 * Pairs a relation diagram view model with an untyped data object.
 */
namespace RelationshipDepict.Diagram
{
    public class CurrentRelationDiagramModel
    {
      public RelationDiagramViewModel CurrentDiagramModel { get; set; }

      public object Data { get; set; }
    }
}
