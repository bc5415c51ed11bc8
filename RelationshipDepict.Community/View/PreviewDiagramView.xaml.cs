using Miverio.IA.Client.Navigation;
using RelationshipDepict.Community.Model;
using System;
using System.IO;
using System.Net;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Community.View
{
    /// <summary>
    /// PreviewDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewDiagramView : UserControl
    {
        public PreviewDiagramView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shows one shared diagram of the community home page. The home page sets the model and the
    /// close, like and use commands.
    /// </summary>
    [RegisterViewModelUrl(typeof(PreviewDiagramView), "PreviewDiagramViewModel")]
    public class PreviewDiagramViewModel : HViewModelBase
    {
        public DelegateCommand ClosePreviewCommand { get; set; }

        public DelegateCommand LaudDiagramCommand { get; set; }

        public DelegateCommand ApplyDiagramCommand { get; set; }

        private DiagramModel _previewDiagramModel;
        public DiagramModel PreviewDiagramModel
        {
            get { return _previewDiagramModel; }
            set { _previewDiagramModel = value; OnPropertyChanged("PreviewDiagramModel"); }
        }

        private string _previewImagePath;
        /// <summary>
        /// The cached thumbnail (ImgTag + ".jpg", as DiagramPanel saves it), or the download URL
        /// while it is not cached.
        /// </summary>
        public string PreviewImagePath
        {
            get { return _previewImagePath; }
            set { _previewImagePath = value; OnPropertyChanged("PreviewImagePath"); }
        }

        public void ToPreviewDiagram()
        {
            if (PreviewDiagramModel == null)
            {
                PreviewImagePath = null;
                return;
            }
            string cached = string.IsNullOrWhiteSpace(PreviewDiagramModel.ImgTag) ? null : Path.Combine(NameConstants.CommunityDownLoadPath, PreviewDiagramModel.ImgTag + ".jpg");
            PreviewImagePath = cached != null && File.Exists(cached) ? cached : PreviewDiagramModel.ImgPath;
        }

        /// <summary>
        /// Downloads an avatar into the community cache under the last URL segment without its
        /// query ("a/b.png?v=1" → "b.png"), the name DiagramPanel reads it by. A cached file is
        /// not downloaded again.
        /// </summary>
        public static void AnalysisAvatarPath(string url)
        {
            int index = url.IndexOf('?');
            string name = index >= 0 ? url.Substring(0, index) : url;
            name = Path.GetFileName(name.Substring(name.LastIndexOf('/') + 1));
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            if (!Directory.Exists(NameConstants.CommunityDownLoadPath))
            {
                Directory.CreateDirectory(NameConstants.CommunityDownLoadPath);
            }
            string savePath = Path.Combine(NameConstants.CommunityDownLoadPath, name);
            if (!File.Exists(savePath))
            {
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(new Uri(url), savePath);
                }
            }
        }
    }
}
