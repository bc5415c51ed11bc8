/*
 * WPF user control code-behind whose constructor only builds the visual tree defined in its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
	/// <summary>
	/// ShowRelationObjectsView.xaml 的交互逻辑
	/// </summary>
	public partial class ShowRelationObjectsView : UserControl
	{
		public ShowRelationObjectsView()
		{
			// Without this call the control shows no content.
			this.InitializeComponent();
		}

	}
}
