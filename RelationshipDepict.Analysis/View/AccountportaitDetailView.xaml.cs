/*
 * Code-behind for the account portrait detail view; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
	/// <summary>
	/// AccountportaitDetailView.xaml 的交互逻辑
	/// </summary>
	public partial class AccountportaitDetailView : UserControl
	{
		public AccountportaitDetailView()
		{
			this.InitializeComponent();
		
		}
	}
}
