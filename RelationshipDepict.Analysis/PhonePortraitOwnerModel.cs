/*
 * Holds one owner record for a phone portrait: its source, identity fields and a command that
 * makes this record the phone's user. The properties are plain and raise no change notices.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 电话画像：机主（一条机主来源记录）
    /// </summary>
    public class PhonePortraitOwnerModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 数据来源
        /// </summary>
        public string Source { get; set; }

        public string IDCard { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        /// <summary>
        /// 设为使用人
        /// </summary>
        public DelegateCommand ChangePersonCommand { get; set; }
    }
}
