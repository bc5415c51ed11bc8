/*
 * Holds the search criteria for template lists. Each setter raises OnPropertyChanged with its own
 * property name, even when the value has not changed. The constructor fills the owner options with
 * "全部" followed by the TemplateOwnTypes names, fills the type options with a fixed list of nine
 * TemplateTypes, and selects the first entry of each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    using global::RelationshipDepict.Dto.Enum;

    public class TemplateSearchModel : BaseManageModel
    {

        private string _TemplateName = null;

        private List<string> _TemplateTypes;

        private List<string> _TemplateOwns;

        private string _SelectTemplate;

        private string _SelectOwn;

        private string _Remarks;
        public string TemplateName
        {
            get { return this._TemplateName; }
            set { this._TemplateName = value; this.OnPropertyChanged("TemplateName"); }
        }

        /// <summary>
        /// Only assigning a new list raises the notification. Adding to the current list, as the
        /// constructor does for owners, does not.
        /// </summary>
        public List<string> TemplateTypes
        {
            get { return this._TemplateTypes; }
            set { this._TemplateTypes = value; this.OnPropertyChanged("TemplateTypes"); }
        }

        public List<string> TemplateOwns
        {
            get { return this._TemplateOwns; }
            set
            {
                this._TemplateOwns = value; this.OnPropertyChanged("TemplateOwns");
            }
        }

        public string SelectOwn
        {
            get { return this._SelectOwn; }
            set
            {
                this._SelectOwn = value; this.OnPropertyChanged("SelectOwn");
            }
        }
        public string SelectTemplate
        {
            get { return this._SelectTemplate; }
            set { this._SelectTemplate = value; this.OnPropertyChanged("SelectTemplate"); }
        }


        public string Remarks
        {
            get { return this._Remarks; }
            set { this._Remarks = value; this.OnPropertyChanged("Remarks"); }
        }


        public TemplateSearchModel()
        {
            this.TemplateOwns = new List<string>();
            // Coming first, "全部" is the owner that is selected when the model is built.
            this.TemplateOwns.Add("全部");
            var templateOwn = Enum.GetNames(typeof(TemplateOwnTypes));
            this.TemplateOwns.AddRange(templateOwn);


            // This runs after the list is filled, so SelectOwn is never null here.
            this.SelectOwn = this.TemplateOwns.FirstOrDefault();

            var templateTypes = Enum.GetNames(typeof(TemplateTypes));
            // The import template types this program has a default map and a handler for.
            this.TemplateTypes = new List<string> {
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.银行流水模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.开户信息模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.话单清单模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.手机资料模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.人员模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.基站码模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.特服号模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.微信流水模板.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.微信财付通注册模板.ToString(),
            };
            // The default type is 银行流水模板, the first entry in the list.
            this.SelectTemplate = this.TemplateTypes.FirstOrDefault();
        }
    }
}
