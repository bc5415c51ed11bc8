/*
 * Shows an icon for a diagram item by choosing a DataTemplate for its data and presenting
 * TargetSource through a new ContentPresenter with that template. Persons are matched by
 * PersonType. Companies, phones, bank cards and places use their Icon key in the shared icon
 * resources, and fall back to a named template cached per name. Strings are used directly as icon
 * keys. Rendering runs once on first Loaded when SvgChangedData is unset, and again on every
 * SvgChangedData change. It is queued on the dispatcher at Background priority.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    public class SvgContentPresenter : ContentControl
    {
        /// <summary>
        /// The cache is static and shared by all instances, keyed by template resource name. The
        /// result of the first lookup is stored whatever it is, and later instances reuse it
        /// without searching again.
        /// </summary>
        static ConcurrentDictionary<string, DataTemplate> DataTemplateList = new ConcurrentDictionary<string, DataTemplate>();
        static ResourceDictionary resources { get; set; }
        static ResourceDictionary IconResources { get; set; }
        static SvgContentPresenter()
        {
            resources = new ResourceDictionary();
            // A single dictionary is loaded once and set as every instance's Resources, so
            // TryFindResource can find the named templates in it.
            resources.Source = new System.Uri("/RelationshipDepict;component/RelationshipDepict.Diagram/Themes/IconDictionary.xaml", System.UriKind.RelativeOrAbsolute);
            // Captured once when the type initializes; a dictionary assigned to
            // SystemContext.IconResource after that point is not seen.
            IconResources = SystemContext.IconResource;
        }

        public SvgContentPresenter()
        {
            Resources = resources;
            this.Loaded += SvgContentPresenter_Loaded;
        }
        bool IsLoaded = false;
        private void SvgContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // When SvgChangedData is set, its callback already renders. IsLoaded stops a second
            // render when Loaded fires again after the control is re-added to the visual tree.
            if (SvgChangedData == null && !IsLoaded)
            {
                UpdateContent(TargetSource);
                IsLoaded = true;
            }
        }

        public object TargetSource
        {
            get { return GetValue(TargetSourceProperty); }
            set { SetValue(TargetSourceProperty, value); }
        }
        public static readonly DependencyProperty TargetSourceProperty =
           DependencyProperty.Register("TargetSource", typeof(object),
              typeof(SvgContentPresenter), new PropertyMetadata(null, new
                 PropertyChangedCallback(TargetSourceChanged)));

        private static void TargetSourceChanged(
   DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var data = e.NewValue;
        }
        public object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        public static readonly DependencyProperty TargetProperty =
          DependencyProperty.Register("Target", typeof(object),
             typeof(SvgContentPresenter), new PropertyMetadata(null));


        public object SvgChangedData
        {
            get { return GetValue(SvgChangedDataProperty); }
            set { SetValue(SvgChangedDataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SvgChangedData.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SvgChangedDataProperty =
            DependencyProperty.Register("SvgChangedData", typeof(object), typeof(SvgContentPresenter), new PropertyMetadata(null, new PropertyChangedCallback(SvgDataChanged)));
        /// <summary>
        /// The new SvgChangedData value only acts as a trigger; the content is always rebuilt from
        /// the current TargetSource.
        /// </summary>
        private static void SvgDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SvgContentPresenter).UpdateContent((d as SvgContentPresenter).TargetSource);
        }

        private void UpdateContent(object source)
        {
            // The source is captured now, but the template is chosen later at Background priority,
            // after pending layout and input work.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                (Action)(() =>
                {
                    DataTemplate dataTemplate = null;
                    if (source is RelationshipDepict.Diagram.Object.PersonInfoModel)
                    {


                        var p = source as RelationshipDepict.Diagram.Object.PersonInfoModel;
                        // PersonType -1 uses the custom image template, 1 uses the person's own
                        // Icon key, and every other value uses the "man" icon.
                        switch (p.PersonType)
                        {
                            case -1:
                                if (!DataTemplateList.ContainsKey("cusstom_image_tempalte"))
                                {
                                    dataTemplate = this.TryFindResource("cusstom_image_tempalte") as DataTemplate;
                                    DataTemplateList.TryAdd("cusstom_image_tempalte", dataTemplate);
                                }
                                else
                                {
                                    dataTemplate = DataTemplateList["cusstom_image_tempalte"];
                                }
                                break;
                            case 1:
                                // If the Icon key is missing, no template is chosen and the
                                // current Content stays as it is.
                                if (IconResources != null && p.Icon != null && IconResources.Contains(p.Icon))
                                {
                                    dataTemplate = IconResources[p.Icon] as DataTemplate;
                                }
                                break;
                            default:
                                if (IconResources != null && IconResources.Contains("man"))
                                {
                                    dataTemplate = IconResources["man"] as DataTemplate;
                                }
                                break;
                        }
                    }
                    else if (source is CompanyInfoModel)
                    {
                        var company = source as CompanyInfoModel;
                        // The item's own Icon key wins, and the cached named template is used only
                        // when that key is null or not found.
                        if (IconResources != null && company.Icon != null && IconResources.Contains(company.Icon))
                        {
                            dataTemplate = IconResources[company.Icon] as DataTemplate;
                        }
                        else
                        {
                            if (!DataTemplateList.ContainsKey("company_tempalte"))
                            {
                                dataTemplate = this.TryFindResource("company_tempalte") as DataTemplate;
                                DataTemplateList.TryAdd("company_tempalte", dataTemplate);
                            }
                            else
                            {
                                dataTemplate = DataTemplateList["company_tempalte"];
                            }
                        }

                    }
                    else if (source is PhoneInfoModel)
                    {
                        var phone = source as PhoneInfoModel;
                        if (IconResources != null && phone.Icon != null && IconResources.Contains(phone.Icon))
                        {
                            dataTemplate = IconResources[phone.Icon] as DataTemplate;
                        }
                        else
                        {
                            if (!DataTemplateList.ContainsKey("mobile_tempalte"))
                            {
                                dataTemplate = this.TryFindResource("mobile_tempalte") as DataTemplate;
                                DataTemplateList.TryAdd("mobile_tempalte", dataTemplate);
                            }
                            else
                            {
                                dataTemplate = DataTemplateList["mobile_tempalte"];
                            }
                        }
                    }
                    else if (source is BankCardInfoModel)
                    {
                        var bankcard = source as BankCardInfoModel;
                        if (IconResources != null && bankcard.Icon != null && IconResources.Contains(bankcard.Icon))
                        {
                            dataTemplate = IconResources[bankcard.Icon] as DataTemplate;
                        }
                        else
                        {
                            if (!DataTemplateList.ContainsKey("bankcard_tempalte"))
                            {
                                dataTemplate = this.TryFindResource("bankcard_tempalte") as DataTemplate;
                                DataTemplateList.TryAdd("bankcard_tempalte", dataTemplate);
                            }
                            else
                            {
                                dataTemplate = DataTemplateList["bankcard_tempalte"];
                            }
                        }
                    }
                    else if (source is PlaceInfoModel)
                    {
                        var place = source as PlaceInfoModel;
                        if (IconResources != null && place.Icon != null && IconResources.Contains(place.Icon))
                        {
                            dataTemplate = IconResources[place.Icon] as DataTemplate;
                        }
                        else
                        {
                            if (!DataTemplateList.ContainsKey("place_tempalte"))
                            {
                                dataTemplate = this.TryFindResource("place_tempalte") as DataTemplate;
                                DataTemplateList.TryAdd("place_tempalte", dataTemplate);
                            }
                            else
                            {
                                dataTemplate = DataTemplateList["place_tempalte"];
                            }
                        }
                    }
                    else if (source is IconModel)
                    {
                        // IconModel gets the place template, under the same cache key as places.
                        if (!DataTemplateList.ContainsKey("place_tempalte"))
                        {
                            dataTemplate = this.TryFindResource("place_tempalte") as DataTemplate;
                            DataTemplateList.TryAdd("place_tempalte", dataTemplate);
                        }
                        else
                        {
                            dataTemplate = DataTemplateList["place_tempalte"];
                        }
                    }
                    else
                    {
                        // Any other source shows only if it is a string naming an icon resource;
                        // other types produce nothing.
                        var data = source as string;
                        if (data != null && IconResources != null && IconResources.Contains(data))
                        {
                            dataTemplate = IconResources[data] as DataTemplate;
                        }

                    }
                    // With no template, the previous Content is kept rather than cleared.
                    if (dataTemplate != null)
                    {
                        // A new ContentPresenter is built on every render and replaces Content
                        // entirely.
                        System.Windows.Controls.ContentPresenter cp = new
                           System.Windows.Controls.ContentPresenter();
                        cp.Content = source;
                        cp.ContentTemplate = dataTemplate;
                        Content = cp;
                    }
                }));
        }
    }
}
