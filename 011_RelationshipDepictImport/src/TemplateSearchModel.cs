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
            this.TemplateOwns.Add("全部");
            var templateOwn = Enum.GetNames(typeof(TemplateOwnTypes));
            this.TemplateOwns.AddRange(templateOwn);


            this.SelectOwn = this.TemplateOwns.FirstOrDefault();

            var templateTypes = Enum.GetNames(typeof(TemplateTypes));
            this.TemplateTypes = new List<string> {
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.其他图谱.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.短信.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.话单.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.微信.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.qq.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.开房信息.ToString(),
                    global::RelationshipDepict.Dto.Enum.TemplateTypes.淘宝.ToString(),
            };
            this.SelectTemplate = this.TemplateTypes.FirstOrDefault();
        }
    }
}
