using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View {
	/// <summary>
	/// Interaction logic for ShowBankCardDetailsView.xaml
	/// </summary>
	public partial class ShowBankCardDetailsView : UserControl {
		/// <summary>
		/// Code-behind for the bank card details view; it has no logic beyond loading its XAML.
		/// </summary>
		public ShowBankCardDetailsView() {
			InitializeComponent();
		}
	}
}
