/*
 * Code-behind for the phone portrait detail view; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
	/// <summary>
	/// PhoneportaitDetailView.xaml 的交互逻辑
	/// </summary>
	public partial class PhoneportaitDetailView : UserControl
	{
		public PhoneportaitDetailView()
		{
			this.InitializeComponent();
		
		}
	}
}
