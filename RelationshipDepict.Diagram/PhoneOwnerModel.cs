/*
 * Plain data for one candidate owner of a phone number, with a checkbox flag and a command that is
 * left out of JSON serialisation.
 */
using Newtonsoft.Json;
using System.Windows.Input;

namespace RelationshipDepict.Diagram
{
    public class PhoneOwnerModel
    {
        public string Id { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        public string IDCard { get; set; }
        public string Address { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// The empty setter discards any value assigned to it. The getter returns Name followed
        /// directly by Source, with no separator and no change notice.
        /// </summary>
        public string ShowContent { get { return Name + Source; } set { } }
        /// <summary>
        /// 人员类型变更命令
        /// </summary>
        [JsonIgnore]
        public ICommand ChangePersonCommand { get; set; }
    }
}
