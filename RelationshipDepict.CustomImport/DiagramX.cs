/*
 * Graph source for the import mapping diagram: NodeX items joined by LinkX items through the
 * Telerik observable graph base, with no members of its own.
 */
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.DiagramObject;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System.Linq.Expressions;

namespace RelationshipDepict.CustomImport
{
    public class DiagramX
        : ObservableGraphSourceBase<NodeX, LinkX>
    {

    }
}
