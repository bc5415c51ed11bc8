/*
 * Runs a dialog that lets the user pick target accounts and filter conditions for a tactics
 * analysis, working on a TacticsSearchDto supplied by the caller. InitParm copies the conditions
 * of the DTO into editable properties. Initialized lists the task's card users with their cards
 * and pre-checks the cards already in CodeList. ConfirmExecute writes the checked cards and the
 * conditions back into the same DTO object and sets IsActive. Cancel closes without touching the
 * DTO, leaving IsActive as it was.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 选取战法分析的目标账号与条件（资金快进快出、资金来源去向）：就地填写传入的 TacticsSearchDto，确认时 IsActive 为 true
    /// </summary>
    [RegisterViewModelUrl(typeof(SelectTargetAccountNumberView), "SelectTargetAccountNumberViewModel")]
    public class SelectTargetAccountNumberViewModel : RsWindowBase
    {
        public SelectTargetAccountNumberViewModel()
        {
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            CancelCommand = new DelegateCommand(CancelExecute);
        }

        public string TaskId { get; private set; }

        /// <summary>
        /// 资金快进快出的条件（进出差额比例、时间间隔、最低金额）；否则为交易金额范围
        /// </summary>
        public bool IsFastInOut { get; private set; }

        /// <summary>
        /// This is always the opposite of IsFastInOut and raises no change notice of its own.
        /// </summary>
        public bool IsMoneyFilter => !IsFastInOut;

        /// <summary>
        /// 调用方的条件，确认时就地写回
        /// </summary>
        public TacticsSearchDto Data { get; private set; }

        public DateTime? BeginTime { get; set; }

        public DateTime? EndTime { get; set; }

        public decimal? BeginDealMoney { get; set; }

        public decimal? EndDealMoney { get; set; }

        public decimal? InOutBlanceParcent { get; set; }

        public int? InOutTimeSpan { get; set; }

        public decimal? LowFilterMoney { get; set; }

        /// <summary>
        /// 目标账号，按使用人分组；每组的 Children 为可勾选的账号
        /// </summary>
        public ObservableCollection<TargetItemModel> AccountList { get; } = new ObservableCollection<TargetItemModel>();

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 参数：taskid、title、isfastinout，data 为 TacticsSearchDto
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            if (param == null)
                return;
            // A missing or null taskid leaves TaskId null, and that null is then passed to
            // GetBankCardUsers.
            TaskId = param.ContainsKey("taskid") ? param["taskid"]?.ToString() : null;
            if (param.ContainsKey("title"))
                Name = param["title"]?.ToString();
            // Only text that parses as true turns the mode on: "True" or "true" gives true, while
            // a missing key, null or "yes" gives false.
            IsFastInOut = param.ContainsKey("isfastinout") && bool.TryParse(param["isfastinout"]?.ToString(), out var isFastInOut) && isFastInOut;
            // A missing data parameter, or one of another type, gets a fresh DTO. Confirming then
            // fills that private object, which the caller never sees.
            Data = (param.ContainsKey("data") ? param["data"] as TacticsSearchDto : null) ?? new TacticsSearchDto();
            // The editable fields start as copies, so cancelling leaves the caller's DTO
            // unchanged.
            BeginTime = Data.BeginTime;
            EndTime = Data.EndTime;
            BeginDealMoney = Data.BeginDealMoney;
            EndDealMoney = Data.EndDealMoney;
            InOutBlanceParcent = Data.InOutBlanceParcent;
            InOutTimeSpan = Data.InOutTimeSpan;
            LowFilterMoney = Data.LowFilterMoney;
        }

        /// <summary>
        /// 读出案件的目标账号；已选的账号预先勾选
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // Data is null only when InitParm returned early on a null parameter. In that case
            // nothing is pre-checked.
            var chosen = Data?.CodeList ?? new List<string>();
            foreach (var user in RelationshipServiceProxy.Instance.GetBankCardUsers(TaskId) ?? new List<AnalyCardUserDto>())
            {
                // A user without a name is grouped under 未知, and the group keeps the person Id.
                var group = new TargetItemModel { Id = user.PersonId, Name = string.IsNullOrEmpty(user.PersonName) ? "未知" : user.PersonName };
                foreach (var card in user.CardList)
                {
                    // Each card row keeps the user's raw name, which can be empty even when the
                    // group shows 未知. The row starts checked when its number is already in
                    // CodeList.
                    group.Children.Add(new TargetItemModel { Name = user.PersonName, ElementNO = card.Number, IsChecked = chosen.Contains(card.Number) });
                }
                AccountList.Add(group);
            }
        }

        private void ConfirmExecute(object obj)
        {
            // Checked numbers from all groups are taken, each once, so a card checked under two
            // users yields one code.
            var codes = AccountList.SelectMany(T => T.Children).Where(T => T.IsChecked).Select(T => T.ElementNO).Distinct().ToList();
            // With nothing checked the dialog stays open and the DTO is untouched.
            if (codes.Count == 0)
            {
                ToolDialog.ShowInfo("请选择分析账号。");
                return;
            }
            // Every condition is written back, including those of the mode not shown, so the DTO
            // keeps both sets exactly as they were edited.
            Data.CodeList = codes;
            Data.BeginTime = BeginTime;
            Data.EndTime = EndTime;
            Data.BeginDealMoney = BeginDealMoney;
            Data.EndDealMoney = EndDealMoney;
            Data.InOutBlanceParcent = InOutBlanceParcent;
            Data.InOutTimeSpan = InOutTimeSpan;
            Data.LowFilterMoney = LowFilterMoney;
            // IsActive is set only on confirm and only after every other field has been written.
            Data.IsActive = true;
            this.Windowbase?.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase?.Close();
        }
    }
}
