/*
 * Bindable wrapper around an observable tag collection. Its text form, equality and hash all come
 * from the tag titles joined by commas, in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Tag自定义控件的Model
    /// </summary>
    public class TagsModel : ViewModelBase
    {
        private ObservableCollection<CustomTagModel> _Tags;

        public ObservableCollection<CustomTagModel> Tags
        {
            get
            {
                return this._Tags;
            }
            set
            {
                this._Tags = value;
                this.OnPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// Copies the given tags into a new collection, so later changes to the source sequence are
        /// not seen.
        /// </summary>
        public TagsModel(IEnumerable<CustomTagModel> customTags)
        {
            this.Tags = new ObservableCollection<CustomTagModel>(customTags);
        }

        public TagsModel()
        {
            this.Tags = new ObservableCollection<CustomTagModel>();
        }

        public override string ToString()
        {
            return string.Join(",", this.Tags.Select(t => t.Title));
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TagsModel tags = obj as TagsModel;
            if (tags != null)
            {
                string otherString = string.Join(",", tags.Tags.Select(t => t.Title));
                string thisString = string.Join(",", this.Tags.Select(t => t.Title));
                // Only titles and their order count: two models holding A,B are equal whatever
                // their ids or colors, while B,A differs.
                return otherString == thisString;
            }
            // Values that are not a TagsModel fall back to the base comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same joined string, so models that are equal also hash alike.
            return string.Join(",", this.Tags.Select(t => t.Title)).GetHashCode();
        }
    }
}
