/*
 * Follow state of a target with its time and sort, plus a static event through which any instance
 * announces a change by property name.
 */
using System;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace RelationshipDepict.Diagram.Object
{
    public class TargetObjectModel : ObjectViewModelBase
    {
        /// <summary>
        /// 目标状态变化事件，参数1：当前对象，参数2：发生变化的属性名称
        /// </summary>
        public static event Action<object, string> TargetPropertyChanged;

        private int? isFollow = 0;
        public static void InitTargetEvent()
        {
        }
        /// <summary>
        /// Raises the shared static event with this instance and the name, "all" when omitted; with
        /// no subscriber nothing happens. DynamicInvoke wraps a handler's exception in
        /// TargetInvocationException.
        /// </summary>
        public void SetPropertyChanged(string propertyName="all")
        {
            TargetPropertyChanged?.DynamicInvoke(this,propertyName);
        }

        /// 案件关注变化
        /// <summary>
        /// 目标状态类型 0：是关注 1：不是关注
        /// </summary>
        public int? IsFollow { get { return isFollow; } set { isFollow = value; OnPropertyChanged(() => this.IsFollow); } }

        /// <summary>
        /// 目标状态最后修改时间：用于登录后最新目标变化提醒
        /// </summary>
        public DateTime? FollowTime { get; set; }

        /// <summary>
        /// 案件关注Sort
        /// </summary>
        public int? FollowSort { get; set; } = 0;

        /// <summary>
        /// Excluded from JSON and set without change notification.
        /// </summary>
        [JsonIgnore]
        public bool IsSeek { get; set; }
    }
}
