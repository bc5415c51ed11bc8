/*
 * Adds a selection flag to ParnerModel that notifies bound views when it changes.
 */
namespace RelationshipDepict.ThinkingMap.Model
{
    /// <summary>
    /// 发布伙伴模型
    /// </summary>
    public class ReleaseParnerModel : ParnerModel
    {

        /// <summary>
        /// Private backing store, so only the IsSelected setter changes it.
        /// </summary>
        private bool _IsSelected { get; set; }

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                _IsSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }
    }
}
