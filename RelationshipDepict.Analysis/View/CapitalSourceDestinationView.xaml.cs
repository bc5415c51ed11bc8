/*
 * Code-behind for a user control whose only behaviour is building its visual tree from the paired
 * XAML markup in the constructor.
 */
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Miverio.IA.Client.Common;
using System.Security.Cryptography;
using Miverio.IA.Client.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Controls.Tag;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Media.TextFormatting;
using Microsoft.SqlServer.Server;
using RelationshipDepict.Analysis.View;
using Miverio.IA.Client.Controls.Attachment;
using System.Drawing.Imaging;
using NPOI.SS.Formula.Functions;
using System.Drawing.Printing;
using System.Web.UI.WebControls;
using Telerik.Windows.Controls.Diagrams;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// CapitalSourceDestinationView.xaml 的交互逻辑
    /// </summary>
    public partial class CapitalSourceDestinationView : UserControl
    {
        public CapitalSourceDestinationView()
        {
            // InitializeComponent is the generated method that parses the XAML and wires named
            // elements, so any code touching those elements must run after this call or will find
            // them still null.
            InitializeComponent();
        }

    }
}
