/*
 * Keeps a list of attachment items in an observable collection and exposes virtual hooks for
 * uploading, opening and downloading files; the base bodies are empty, so any behavior comes from
 * an override. The private delete and open handlers take an untyped argument, cast it to an
 * attachment item, and then either remove it from the collection or pass it to the open hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;



namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// HAttach.xaml 的交互逻辑
    /// </summary>
    public partial class HAttach : UserControl
    {
        public HAttach()
        {
            InitializeComponent();
            // The collection is created after InitializeComponent, so anything in the XAML that
            // reads Attachs during initialization sees null.
            Attachs = new ObservableCollection<HAttachModel>();
        }

        public ObservableCollection<HAttachModel> Attachs { get; set; }

        /// <summary>
        /// Defaults to null, and every change goes to the static Changed callback.
        /// </summary>
        public static readonly DependencyProperty HighlightOwerProperty = DependencyProperty.Register("HighlightOwer", typeof(object), typeof(HAttach), new PropertyMetadata(null, Changed));

        public object HighlightOwer
        {
            get { return GetValue(HighlightOwerProperty); }
            set { SetValue(HighlightOwerProperty, value); }
        }

        static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        
        }

        private delegate void UploadDelegate(string[] fileFullPaths, Action<object> attachDeleteExecute,bool isCanDelete);

        /// <summary>
        /// Empty in the base class, so a call does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Upload(string[] fileFullPaths, Action<object> attachDeleteExecute,bool isCanDelete)
        {
        }

        private delegate void OpenFileDelegate(HAttachModel model);

        public virtual void OpenFile(HAttachModel model)
        { 
        }

        public virtual void DownLoadFile(HAttachModel model, string path)
        { 
        
        }
        public virtual void DownLoadFileList(IEnumerable<HAttachModel> attachList, string path)
        { 
        
        }

        /// <summary>
        /// A non-item argument casts to null, and Remove then matches nothing and returns false.
        /// HAttachModel does not override Equals, so only that exact instance is removed.
        /// </summary>
        private void AttachDeleteExecute(object obj)
        {
            HAttachModel model = obj as HAttachModel;
            Attachs.Remove(model);
        }
        private void OpenFileExecute(object obj)
        { 
            HAttachModel model = obj as HAttachModel;
            // The item may be null here, so any override of OpenFile has to handle a null
            // argument.
            OpenFile(model);
        }

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
