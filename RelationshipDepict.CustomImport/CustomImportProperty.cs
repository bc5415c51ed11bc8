/*
 * Builds the editable property rows that map imported data onto diagram nodes and links, plus
 * small bindable view-models for source columns and saved templates. A node's icon key is resolved
 * to an icon type through the cached icon list. That type picks a model class, and the class's
 * properties marked with ImportMappingFieldAttribute become CustomImportProperty rows sorted by
 * the attribute's Order. Link rows are not reflected but created by hand as a set of six. The
 * bindable classes raise a change notification from their notifying setters so the Telerik-based
 * UI refreshes.
 */
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.DiagramObject;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using RelationshipDepict.Diagram.DiagramObject.CustomImport;
using System;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Cache;
using RelationshipDepict.Diagram.Object;
using System.Windows.Media;

namespace RelationshipDepict.CustomImport
{
    /// <summary>
    /// Bindable entry for one source column; IsSelected starts true, so each column is selected
    /// until the user clears it.
    /// </summary>
    public class ColumnItem: Telerik.Windows.Controls.ViewModelBase
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private bool _isSelected = true;

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

    }

    /// <summary>
    ///常规导入模型
    /// </summary>
    [Serializable]
    public class CusTemplateModel
        : Telerik.Windows.Controls.ViewModelBase
    {
        private string _name;
        private string _newName;
        private bool _IsEdited;

        /// <summary>
        /// Copies the DTO's name into Name and keeps the DTO itself in Dto; later changes to Name
        /// here are not written back to the DTO.
        /// </summary>
        public CusTemplateModel(DataTemplateDto model)
        {
            this.Name = model.Name;
            this.Dto = model;
        }

        public DataTemplateDto Dto { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string NewName
        {
            get { return _newName; }
            set
            {
                _newName = value;
                OnPropertyChanged("NewName");
            }
        }

        public bool IsEdited
        {
            get { return _IsEdited; }
            // Turning editing on seeds NewName with the current Name so the edit starts from the
            // existing text; turning it off leaves NewName as it was. Observers of IsEdited are
            // notified before NewName changes.
            set { _IsEdited = value;
                OnPropertyChanged("IsEdited");
                if (value == true)
                {
                    NewName = Name;
                }
            }
        }
    }

    /// <summary>
    /// One row of the mapping grid: Name is the model property it targets, DisplayName the label
    /// shown and used as the lookup key by the factory, Value the mapped or default value, MapType
    /// how it is filled. Name and MapType raise no change notification, so changes to them after
    /// binding are not reported to the UI.
    /// </summary>
    public class CustomImportProperty : Telerik.Windows.Controls.ViewModelBase
    {
        public string Name { get; set; }
        private bool _isRequired;

        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                _isRequired = value;
                OnPropertyChanged("IsRequired");
            }
        }


        private string _DisplayName;

        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        private object _value;

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                _hasError = value;
                OnPropertyChanged("HasError");
            }
        }

        public PropertyMapType MapType { get; set; }

        /// <summary>
        /// Comma-joined dump of the five fields; a null Value prints as an empty slot between two
        /// commas.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4}", Name, DisplayName, Value,IsRequired,MapType);
        }

    }

    public static class CustomImportPropertyFactory
    {
        /// <summary>
        /// 构建节点的属性集合
        /// </summary>
        /// <param name="node"></param>
        public static void BuildNodePropertyList(NodeX node)
        {
            // The icon key is first resolved to a type such as person or company; an unknown type
            // makes BuildPropertyListByIconType throw NotSupportedException, leaving
            // node.PropertyList unchanged.
            IList<CustomImportProperty> list = BuildPropertyListByIconType(CustomImportPropertyFactory.FindIconType(node.IconKey));
            // The row labelled 图标, if the chosen model has one, is pre-filled with the node's icon
            // key; models without it get no icon value.
            var iconPro = list.FirstOrDefault(t => t.DisplayName == "图标");
            if (iconPro != null)
            {
                iconPro.Value = node.IconKey;
            }
            // A fresh collection replaces any previous list, so values held in the old rows are
            // dropped; NodeX.ColumnName only reaches a required row once this list exists.
            node.PropertyList = new ObservableCollection<CustomImportProperty>(list);
        }

        /// <summary>
        /// 依据图标构建属性列表
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static IList<CustomImportProperty> BuildPropertyListByIconType(string icon)
        {

            // Six node types share the common list built from IContentProperty; any other string,
            // including null, falls to the default branch and throws NotSupportedException.
            switch (icon)
            {
                case "person":
                    return BuildPersonPropertyList();
                case "company":
                    return BuildOrgPropertyList();
                case "place":
                    return BuildPlacePropertyList();
                case "event":
                    return BuildEventPropertyList();
                case "transport":
                case "network":
                case "goods":
                case "virtualaccount":
                case "custom":
                case "nationalflag":
                    return BuildCommonPropertyList();
                default:
                    throw new NotSupportedException();
            }
        }


        private static IList<CustomImportProperty> BuildPersonPropertyList()
        {
            List<CustomImportProperty> properties = new List<CustomImportProperty>();

            // Reflection picks up the public properties of PersonInfoModel; only those carrying
            // ImportMappingFieldAttribute become rows.
            var pros = typeof(PersonInfoModel).GetProperties();
            // Maps each attribute Name, which becomes the row's DisplayName, to its Order for
            // sorting; Add throws ArgumentException if two properties use the same attribute Name.
            Dictionary<string, int> idxRef = new Dictionary<string, int>();
            foreach (var pro in pros)
            {
                var attrs = pro.GetCustomAttributes(false);
                // Created for every property but added to the list only inside the attribute
                // match, so a property without the attribute leaves this object unused.
                CustomImportProperty citem = new CustomImportProperty();
                foreach (var item in attrs)
                {
                    if (item is ImportMappingFieldAttribute attr)
                    {
                        citem.MapType = attr.MapType;
                        idxRef.Add(attr.Name, attr.Order);
                        citem.Name = pro.Name;
                        citem.DisplayName = attr.Name;
                        citem.IsRequired = attr.IsRequired;
                        properties.Add(citem);
                    }
                }
            }

            // Sorts by attribute Order, e.g. labels A, B, C with orders 2, 1, 3 come out B, A, C;
            // OrderBy is stable, so equal orders keep the order GetProperties returned.
            properties = properties.OrderBy(t => idxRef[t.DisplayName]).ToList();

            return properties;
        }

        private static IList<CustomImportProperty> BuildOrgPropertyList()
        {
            List<CustomImportProperty> properties = new List<CustomImportProperty>();

            // Same reflection scheme as the person list, applied to CompanyInfoModel.
            var pros = typeof(CompanyInfoModel).GetProperties();
            Dictionary<string, int> idxRef = new Dictionary<string, int>();
            foreach (var pro in pros)
            {
                var attrs = pro.GetCustomAttributes(false);
                CustomImportProperty citem = new CustomImportProperty();
                foreach (var item in attrs)
                {
                    if (item is ImportMappingFieldAttribute attr)
                    {
                        citem.MapType = attr.MapType;
                        idxRef.Add(attr.Name, attr.Order);
                        citem.Name = pro.Name;
                        citem.DisplayName = attr.Name;
                        citem.IsRequired = attr.IsRequired;
                        properties.Add(citem);

                    }
                }

                // The Type row defaults to 企业. This runs after the attribute loop, but citem is
                // the same object already added to the list, so the preset shows up there; a Type
                // property without the attribute only sets it on an unused object.
                if (pro.Name == "Type")
                {
                    citem.Value = "企业";
                }
            }

            properties = properties.OrderBy(t => idxRef[t.DisplayName]).ToList();

            return properties;
        }

        private static IList<CustomImportProperty> BuildPlacePropertyList()
        {
            List<CustomImportProperty> properties = new List<CustomImportProperty>();

            // Same reflection scheme, applied to PlaceInfoModel.
            var pros = typeof(PlaceInfoModel).GetProperties();
            Dictionary<string, int> idxRef = new Dictionary<string, int>();
            foreach (var pro in pros)
            {
                var attrs = pro.GetCustomAttributes(false);
                CustomImportProperty citem = new CustomImportProperty();
                foreach (var item in attrs)
                {
                    if (item is ImportMappingFieldAttribute attr)
                    {
                        citem.MapType = attr.MapType;
                        idxRef.Add(attr.Name, attr.Order);
                        citem.Name = pro.Name;
                        citem.DisplayName = attr.Name;
                        citem.IsRequired = attr.IsRequired;
                        properties.Add(citem);
                    }
                }
            }

            properties = properties.OrderBy(t => idxRef[t.DisplayName]).ToList();
            return properties;
        }

        private static IList<CustomImportProperty> BuildEventPropertyList()
        {
            List<CustomImportProperty> properties = new List<CustomImportProperty>();

            // Same reflection scheme, applied to EventInfoModel.
            var pros = typeof(EventInfoModel).GetProperties();
            Dictionary<string, int> idxRef = new Dictionary<string, int>();
            foreach (var pro in pros)
            {
                var attrs = pro.GetCustomAttributes(false);
                CustomImportProperty citem = new CustomImportProperty();
                foreach (var item in attrs)
                {
                    if (item is ImportMappingFieldAttribute attr)
                    {
                        citem.MapType = attr.MapType;
                        idxRef.Add(attr.Name, attr.Order);
                        citem.Name = pro.Name;
                        citem.DisplayName = attr.Name;
                        citem.IsRequired = attr.IsRequired;
                        properties.Add(citem);
                    }
                }
            }

            properties = properties.OrderBy(t => idxRef[t.DisplayName]).ToList();
            return properties;
        }


        private static IList<CustomImportProperty> BuildCommonPropertyList()
        {
            List<CustomImportProperty> properties = new List<CustomImportProperty>();

            // Reflects over the IContentProperty interface; GetProperties on an interface returns
            // only the members it declares itself, not those of interfaces it extends.
            var pros = typeof(IContentProperty).GetProperties();
            Dictionary<string, int> idxRef = new Dictionary<string, int>();
            foreach (var pro in pros)
            {
                // Unlike the other builders this passes true, asking for inherited attributes as
                // well.
                var attrs = pro.GetCustomAttributes(true)?.ToList();
                CustomImportProperty citem = new CustomImportProperty();
                foreach (var item in attrs)
                {
                    if (item is ImportMappingFieldAttribute attr)
                    {
                        citem.MapType = attr.MapType;
                        idxRef.Add(attr.Name, attr.Order);
                        citem.Name = pro.Name;
                        citem.DisplayName = attr.Name;
                        citem.IsRequired = attr.IsRequired;
                        properties.Add(citem);
                    }
                }
            }

            properties = properties.OrderBy(t => idxRef[t.DisplayName]).ToList();
            return properties;
        }


        public static string FindIconType(string key)
        {
            // The icon catalogue is held in DataCache as one JSON string and is deserialized again
            // on every call.
            var icons = DataCache.Get<string>("Icons");
            if (!string.IsNullOrEmpty(icons))
            {
                // The first icon whose Key matches wins; its Type is the category that
                // BuildPropertyListByIconType switches on.
                var findOne = JsonConvert.DeserializeObject<List<Icon>>(icons).Find(t => t.Key == key);
                if (findOne != null)
                {
                    return findOne.Type;
                }
            }

            // With no cache entry or no match, the key itself is returned, so a key that already
            // equals a type name such as person still works; any other key ends in
            // NotSupportedException in BuildPropertyListByIconType.
            return key;
        }


        public static IList<CustomImportProperty> BuildLinkPropertyList()
        {
            // Link rows are written out by hand in display order rather than reflected from a
            // model class.
            List<CustomImportProperty> items = new List<CustomImportProperty>();
            CustomImportProperty citem = new CustomImportProperty()
            {
                DisplayName = "连线方式",
                IsRequired = false,
                Name = "ConnectionMode",
                MapType = PropertyMapType.Fixed,
                Value = "单一的"
            };

            items.Add(citem);
            // Content is the only required row, so LinkX.Text and LinkX.GetRequiredProperty
            // resolve to it.
            citem = new CustomImportProperty()
            {
                DisplayName = "连线描述",
                IsRequired = true,
                Name = "Content",
                MapType = PropertyMapType.LinkRemark,
                Value = "(空白)"
            };
            items.Add(citem);

            citem = new CustomImportProperty()
            {
                DisplayName = "方向",
                IsRequired = false,
                Value= "固定连线方向（无）",
                Name= "CapDirection",
                MapType= PropertyMapType.LinkDirection
            };
            items.Add(citem);

            // ConnectionType is the one row that starts with no Value.
            citem = new CustomImportProperty()
            {
                DisplayName = "线型",
                IsRequired = false,
                Name = "ConnectionType",
                MapType = PropertyMapType.Fixed
            };
            items.Add(citem);


            citem = new CustomImportProperty()
            {
                DisplayName = "线宽",
                IsRequired = false,
                Value="1",
                Name = "StrokeThickness",
                MapType = PropertyMapType.Fixed
            };
            items.Add(citem);

            // Value here holds a parsed Color, not text, so a row's Value is not always a string.
            citem = new CustomImportProperty()
            {
                DisplayName = "颜色",
                IsRequired = false,
                Value= (Color)ColorConverter.ConvertFromString("#c00000"),

                Name = "StrokeColor",
                MapType = PropertyMapType.Fixed
            };
            items.Add(citem);

            return items;
        }
    }


}
