/*
 * Tag object for an account in a WeChat bill: setting Id calls OnPropertyChanged, while Account is
 * a plain property that announces nothing.
 */
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 微信账单中账户的标签对象
    /// </summary>
    public class WXAccountTagModel : TagModelBase
    {
        private string _Id;

        public string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Account { get; set; }
    }
}
