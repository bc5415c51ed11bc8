using Telerik.Windows.Controls.ColorPalettes;
using Telerik.Windows.Media.Imaging;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ImageEditor;
using Telerik.Windows.Data;
using RelationshipDepict.Common;
using RelationshipDepict.Common.Interface;
using RelationshipDepict.SvgViewModel;
using RelationshipDepict.SvgViewModel.Extend;
using RelationshipDepict.SvgViewModel.Models;
using RelationshipDepict.SvgViewModel.Models.TaskManager;
using RelationshipDepict.SvgViewModel.Extend.MouseEvent;
using RelationshipDepict.SvgViewModel.Extend.MouseEvent.Handler;
using Miverio.IA.Client.Common;
using System.Security.Cryptography;
using Miverio.IA.Client.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using Miverio.IA.Client.Windows;
using RelationshipDepict.BLL.Info;
using RelationshipDepict.Dto;
using RelationshipDepict.BLL;
using RelationshipDepict.SvgViewModel.Manager;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Converters;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Miverio.IA.Client.Controls.Tag;
using RelationshipDepict.Common.Resources;
using Telerik.Windows.Controls.SpreadsheetUI;
using Miverio.IA.Client.Commands;
using Telerik.Windows.Diagrams.Core;
using SharpVectors.Dom.Svg;
using System.Windows.Media.TextFormatting;
using Telerik.Windows.Controls.Charting;
using Microsoft.SqlServer.Server;
using Miverio.IA.Client.Controls.CustomControls;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.SvgViewModel.Extends.Extensions;
using Miverio.IA.Client.Controls.Button;
using Miverio.IA.Client.Controls.Attachment;
using RelationshipDepict.BLL.Relation;
using RelationshipDepict.Common.Extension;
using RelationshipDepict.SvgViewModel.Extensions;
using System.Drawing.Imaging;
using NPOI.SS.Formula.Functions;
using Telerik.Windows.Controls.HierarchicalDataControl;
using HRRibbonView = Telerik.Windows.Controls.RibbonView.RadRibbonView;
using System.Drawing.Printing;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;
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
            InitializeComponent();
        }

    }
}
