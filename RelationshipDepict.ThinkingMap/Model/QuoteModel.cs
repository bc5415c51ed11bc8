/*
 * Holds one bindable reference entry: its name, its sync user and a synergy flag. These three
 * properties raise change notifications so bound views refresh. The identifiers, completion flag
 * and timestamps are plain properties.
 */
using Miverio.IA.Client.Common;
using System;
using EvroNix.DataSynchronization;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap.Model
{
    /// <summary>
    /// 脑图引用模型
    /// </summary>
    public class QuoteModel : ViewModelBase
    {
        private SyncUserModel syncUser;
        private string quoteName;
        private bool _hasSynergy;

        /// <summary>
        /// Id and UserId raise no change notification, so bound views do not refresh if these
        /// values change after binding.
        /// </summary>
        public string Id { get; set; }
        public string UserId { get; set; }

        public SyncUserModel SyncUser
        {
            get => syncUser;
            set
            {
                syncUser = value;
                this.OnPropertyChanged("SyncUser");
            }
        }

        public string QuoteName
        {
            get => quoteName;
            set
            {
                quoteName = value;
                this.OnPropertyChanged("QuoteName");
            }
        }
        public bool HasSynergy
        {
            get { return _hasSynergy; }
            set
            {
                _hasSynergy = value;
                this.OnPropertyChanged(nameof(HasSynergy));
            }
        }
        /// <summary>
        /// Only code in this assembly can set these three properties.
        /// </summary>
        public bool IsComplete { get; internal set; }
        public DateTime UpdateTime { get; internal set; }
        public DateTime CreateTime { get; internal set; }

       
    }
}
