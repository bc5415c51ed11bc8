/*
 * Code-behind for a user control that only loads its XAML-defined layout in the constructor and
 * adds no behavior of its own.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Interaction logic for FiguresPanelView.xaml
    /// </summary>
    public partial class FiguresPanelView : UserControl
    {
        public FiguresPanelView()
        {
            InitializeComponent();

        }
    }
}
