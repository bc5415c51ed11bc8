using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;
using System;
using System.Windows;
using System.Windows.Controls;


namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 关系线基础项
    /// </summary>
    public class RelationLinkBase : ObjectViewModelBase, IModelSerialize, ISynModel
    {

        public string TaskId
        {
            get;
            set;
        }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 起始id
        /// </summary>
        public string SourceId
        {
            get;
            set;
        }
        /// <summary>
        /// 结束id
        /// </summary>
        public string TargetId
        {
            get;
            set;
        }

        /// <summary>
        /// 起点号码（电话号码或账号）
        /// </summary>
        public string SourceNumber { get; set; }

        /// <summary>
        /// 终点号码（电话号码或账号）
        /// </summary>
        public string TargetNumber { get; set; }

        /// <summary>
        /// 当前连接的数据对象
        /// </summary>
        [JsonIgnore]
        public object Model
        {
            // Runtime reference to the linked object, left out of JSON.
            get;
            set;
        }
        /// <summary>
        /// 显示的内容
        /// </summary>
        private string _content { get; set; }

        /// <summary>
        /// 显示的内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                // Content and IsShow notify on change. The other properties here do not.
                _content = value;
                this.OnPropertyChanged(() => this.Content);
            }
        }

        /// <summary>
        /// 关系集合
        /// </summary>
        private List<RelationLinkBase> _ralation { get; set; } = default(List<RelationLinkBase>);
        /// <summary>
        /// 关系集合
        /// </summary>
        public List<RelationLinkBase> Relation
        {
            // Starts null, so readers must allow for a missing list.
            get { return _ralation; }
            set { _ralation = value; }
        }

        /// <summary>
        /// Cap direction is kept as text, default "None", like LineStyles.CapType. The stroke
        /// defaults below match LineStyles: thickness 1, and #FF56A4E5 is #56a4e5 with full alpha.
        /// </summary>
        public String CapDirection { get; set; } = "None";

        /// <summary>
        /// 线粗细
        /// </summary>
        public double StrokeThickness { get; set; } = 1;
        /// <summary>
        /// 线颜色
        /// </summary>
        public Color  StrokeColor { get; set; }= (Color)ColorConverter.ConvertFromString("#FF56A4E5");

        /// <summary>
        /// Links start visible.
        /// </summary>
        private bool _IsShow { get; set; } = true;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get => _IsShow;
            set
            {
                _IsShow = value;
                this.OnPropertyChanged(() => this.IsShow);
            }
        }
        /// <summary>
        /// 线类型 人物连线 手机号码 银行卡号 单位 人工线
        /// </summary>
        public LinkTypeEnum LinkType { get; set; }
        /// <summary>
        /// Sync key is the Id. Id defaults to a new GUID, so every new link has a distinct key
        /// until Id is assigned.
        /// </summary>
        public string SynID
        {
            get
            {
                return this.Id;
            }
        }

        public string ValidName { get; set; }

        /// <summary>
        /// 转换依赖实体
        /// </summary>
        /// <returns></returns>
        public virtual object GetData(bool ignoreOperationType)
        {
            // Base returns the link itself and ignores the flag. ManualRelationLink overrides
            // this.
            return this;
        }

        /// <summary>
        /// 交易方向 0、右箭头 1、左箭头 2、双向箭头 3、无箭头
        /// </summary>
        public int TradeDirection { get; set; }

        /// <summary>
        /// 笔数
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 条件:交易最低金额/总次数
        /// </summary>
        public ConditionModel Condition { get; set; }



        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        public virtual void UpdatePropertyChanged()
        {
        }
    }
}
