/*
 * Runs the bank account profile window. InitParm reads the task id, edit flag, start page, account
 * number and an optional diagram node, then builds a working bank card model and fills counts and
 * bank details from RelationshipServiceProxy. Initialized relies on the type read there to open
 * the info or counterparty page, and the Navigate override hosts each page in ClientContent. Owner
 * changes confirmed on the info page are staged in the working model, and OK writes them back to
 * the node's model and reports them through ConfirmComplated. The extend command fetches each
 * checked counterparty card and hands the list to ExtendToDiagrimComplated.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
	/// <summary>
	/// View model for the bank account profile window. It mirrors the phone version, and in
	/// addition it fills the bank details from the account lookup.
	/// </summary>
	[RegisterViewModelUrl(typeof(AccountPortraitView))]
	public class AccountPortraitViewModel : RsWindowBase
	{
		#region 绑定属性
		private BankCardStaticModel _BankCardModel;
		private string _detailsCount = null;
		private string _rivalCountShow = null;
		/// <summary>
		/// Read through IsShowExtendToDiagrimButton, whose getter returns it only while
		/// _EnableShowExtendToDiagrimButton is true.
		/// </summary>
		private bool _isShowExtendToDiagrimButton = false;
		#endregion
		#region fild
		ViewModelBase _clientContent;
		public bool CanEdit { get; set; } = true;
		public Action<int> CancleComplated;
		/// <summary>
		/// Raised by OkCommandExecute with the working BankCardModel, and only after the info page
		/// has confirmed an owner change.
		/// </summary>
		public Action<BankCardStaticModel> ConfirmComplated;
		/// <summary>
		/// Raised by ConfirmExecute, and only when at least one counterparty card was fetched.
		/// </summary>
		public Action<List<BankCardStaticModel>> ExtendToDiagrimComplated;
		/// <summary>
		/// The model mapped from the diagram node. It stays null when no "data" parameter is
		/// passed, and OK then has nothing to write back to.
		/// </summary>
		BankCardStaticModel Souce_bankCardModel;
		System.Windows.Controls.UserControl detailUserControl;
		/// <summary>
		/// Set from the "type" parameter. Initialized opens the counterparty page when it is above
		/// zero, so the default of 0 opens the info page.
		/// </summary>
		int type;
		/// <summary>
		/// No shown code changes it from true, so the IsShowExtendToDiagrimButton getter passes
		/// _isShowExtendToDiagrimButton through.
		/// </summary>
		bool _EnableShowExtendToDiagrimButton = true;
		bool _isShowOkButton = true;
		#endregion

		/// <summary>
		/// Starts as an empty model, so the sub-pages receive a non-null model even when no "data"
		/// parameter is passed.
		/// </summary>
		CurrentRelationDiagramModel curCurrent = new CurrentRelationDiagramModel();
		public AccountPortraitViewModel()
			: base()
		{
			this.Width = 1070;
			this.Height = 790;
			NaviAccountportaitInfoCommand = new DelegateCommand(NaviAccountportaitInfoCommandExecute);
			NaviAccountportaitDealCommand = new DelegateCommand(NaviAccountportaitDealCommandExecute);
			NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute);
			CloseCommand = new DelegateCommand(CloseCommandExecute);
			ConfirmCommand = new DelegateCommand(ConfirmExecute);
			OkCommand = new DelegateCommand(OkCommandExecute);
			this.Name = "账户分析画像";
		}
		/// <summary>
		/// A type above zero opens the counterparty page first; otherwise the info page opens.
		/// </summary>
		public override void Initialized()
		{
			// The base initialisation runs before a page is navigated into ClientContent.
			base.Initialized();
			//访问银行卡
			if (type > 0)
			{
				// Null is passed because the command handlers do not read their argument.
				NaviAccountportaitRivalCommandExecute(null);
			}
			else
			{
				NaviAccountportaitInfoCommandExecute(null);
			}
		}
		#region 属性
		/// <summary>
		/// Holds the hosted sub-page. The Navigate override assigns it for the "ClientContent"
		/// frame, and the change notification lets the view swap pages.
		/// </summary>
		public ViewModelBase ClientContent
		{
			get { return _clientContent; }
			set
			{
				_clientContent = value;
				this.OnPropertyChanged("ClientContent");
			}
		}
		public bool IsReadonly
		{
			get;
			set;
		}
		public string TaskId
		{
			get;
			set;
		}
		public string AccountNumber { get; set; }
		public BankCardStaticModel BankCardModel
		{
			get { return _BankCardModel; }
			set
			{
				_BankCardModel = value;
				this.OnPropertyChanged("BankCardModel");
			}
		}
		public UserPersonModel AddPerson { get; set; }

		string _PersonName { get; set; }

		/// <summary>
		/// Set in InitParm from the detail count. As an auto-property, it raises no change
		/// notification.
		/// </summary>
		public bool CanShowPhoneDetails { get; set; } = false;
		//详单数隐藏
		public string DetailsCountShow
		{
			get { return _detailsCount; }
			// This setter raises "DetailsCount" rather than "DetailsCountShow", in the same way as
			// the phone window.
			set { _detailsCount = value; this.OnPropertyChanged("DetailsCount"); }
		}

		
		//对手详单数隐藏
		public string RivalCountShow
		{
			get { return _rivalCountShow; }
			set { _rivalCountShow = value; this.OnPropertyChanged("RivalCountShow"); }
		}

		
		public bool IsShowExtendToDiagrimButton
		{
			get
			{
				if (!_EnableShowExtendToDiagrimButton)
				{
					return false; ;
				}
				return _isShowExtendToDiagrimButton;
			}
			set { _isShowExtendToDiagrimButton = value; this.OnPropertyChanged("IsShowExtendToDiagrimButton"); }
		}

		public bool IsShowOkButton
		{
			get
			{
				return _isShowOkButton;
			}
			set { _isShowOkButton = value; this.OnPropertyChanged("IsShowOkButton"); }
		}
		#endregion
		#region Comands
		public DelegateCommand NaviAccountportaitInfoCommand { get; set; }
		public DelegateCommand NaviAccountportaitDealCommand { get; set; }
		public DelegateCommand NaviAccountportaitRivalCommand { get; set; }
		public DelegateCommand CloseCommand { get; set; }
		public DelegateCommand ConfirmCommand { get; set; }

		public DelegateCommand OkCommand { get; set; }
		#endregion
		/// <summary>
		/// For example, {"taskid":"T1","canedit":"false","type":"1"} sets CanEdit to false and
		/// hides OK. It sets type to 1, so Initialized opens the counterparty page, and the extend
		/// button stays hidden there because CanEdit is false.
		/// </summary>
		public override void InitParm(Dictionary<string, object> param = null)
		{
			this.Name = "账户分析画像";
			if (param != null) {
				if (param.ContainsKey("taskid")) {
					this.TaskId = param["taskid"].ToString();
				}
				if (param.ContainsKey("canedit")) {
					// Boolean.Parse accepts only "true" or "false", ignoring case and surrounding
					// white space, and throws FormatException on other text.
					this.CanEdit = Boolean.Parse(param["canedit"].ToString());
					if (!CanEdit)
					{
						this.IsShowOkButton = false;
					}
				}
				if (param.ContainsKey("type")) {
					// int.Parse throws FormatException when the value is not an integer.
					this.type = int.Parse(param["type"].ToString());

				}
				if (param.ContainsKey("accountnumber")) {
					this.AccountNumber = param["accountnumber"].ToString();
				}
				if (param.ContainsKey("data") && param["data"] != null && param["data"] is CurrentRelationDiagramModel)
				{
					this.curCurrent = (CurrentRelationDiagramModel)param["data"];
					if (curCurrent != null)
					{
						// Copies the node's data into a BankCardStaticModel. The owner fields of
						// this mapped model are what OK later updates.
						this.Souce_bankCardModel = curCurrent.Data.MapTo<BankCardStaticModel>();
						if (this.Souce_bankCardModel != null)
						{
							// The assignment of the source model is replaced right away by the
							// JSON copy, so the window edits a model separate from the diagram
							// node.
							this.BankCardModel = Souce_bankCardModel;

							string json =Newtonsoft.Json.JsonConvert.SerializeObject(this.Souce_bankCardModel);
							this.BankCardModel = Newtonsoft.Json.JsonConvert.DeserializeObject<BankCardStaticModel>(json);
						}
					}
				}

			}
			// Runs both when no "data" was passed and when mapping gave null, leaving a model that
			// carries only the account number.
			if (this.BankCardModel == null) {
				this.BankCardModel = new BankCardStaticModel();
				this.BankCardModel.AccountNumber = this.AccountNumber;
			}
			//银行卡详单数(高亮显示)
			int detailsCount = RelationshipServiceProxy.Instance.GetBankCardDetailsCount(TaskId, AccountNumber);
			this.CanShowPhoneDetails = detailsCount > 0;
			if (detailsCount > 0) {
				this.DetailsCountShow = "(" + detailsCount.ToString() + ")";
			}
			//对手详单数
			int rivalCount = RelationshipServiceProxy.Instance.GetOtherNumberTotalByAccountNumber(TaskId, AccountNumber);
			// The counterparty count is gated on detailsCount, the same as in the phone window.
			if (detailsCount > 0) {
				RivalCountShow = "(" + rivalCount.ToString() + ")";
			}
			// Bank details from the account lookup overwrite the fields that came from the diagram
			// node, and they apply to the placeholder model as well.
			var bankUserInfoDto = RelationshipServiceProxy.Instance.GetBankAccountInfoByAccount(AccountNumber);
			if (bankUserInfoDto != null)
			{
				this.BankCardModel.AccountName = bankUserInfoDto.AccountName;
				this.BankCardModel.BankName = bankUserInfoDto.BankName;
				this.BankCardModel.Attribution = bankUserInfoDto.Attribution;
				this.BankCardModel.Accountstatus = bankUserInfoDto.AccountStatus;
				this.BankCardModel.Cardno = bankUserInfoDto.CardNo;
				this.BankCardModel.Bankcardtype = bankUserInfoDto.BankCardType;
			}
		}

		#region 获取账户档案信息 回调
		/// <summary>
		/// Ends the asynchronous profile call and closes its wait handle. The model is replaced
		/// only for a result with an Id, errors are shown instead of rethrown, and IsBusy is
		/// cleared on both paths.
		/// </summary>
		private void GetBankCardComplated(IAsyncResult ar, ProxyAsync<BankCardStaticDto>.AsyncTask fun)
		{
			try {
				BankCardStaticDto result = fun.EndInvoke(ar);
				ar.AsyncWaitHandle.Close();
				// A result with a null Id is treated as not found, and the current model is kept.
				if (result != null && result.Id != null)
				{
					this.BankCardModel = BankCardStaticModel.MapToModel(result);
				}
			}
			catch (Exception ex) {
				// An empty exception message gets the plain display; otherwise a fixed failure
				// caption is shown with it.
				if (String.IsNullOrWhiteSpace(ex.Message)) {
					ExceptionHelper.Show(ex);
				}
				else {
					ExceptionHelper.Show(ex, "获取银行卡档案失败！");
				}
			}
			this.IsBusy = false;
		}
		#endregion
		/// <summary>
		/// Only the "ClientContent" frame is hosted locally; any other frame name goes to the base
		/// navigation.
		/// </summary>
		public override void Navigate(HViewModelBase content, string frame_name) {
			if (frame_name == "ClientContent") {
				ClientContent = content;
				return;
			}
			base.Navigate(content, frame_name);
		}
		#region 命令响应
		/// <summary>
		/// The info page hides the extend button and shows OK only when editing is allowed. It
		/// receives curCurrent so it can work on the same diagram node.
		/// </summary>
		private void NaviAccountportaitInfoCommandExecute(object obj) {
			this.IsShowExtendToDiagrimButton = false;
			if (this.CanEdit)
			{
				this.IsShowOkButton = true;
			}
			this.NavigationService.Navigate(
			new Uri("tortavio://AccountportaitInfoViewModel?taskid=" + this.TaskId + "&accountnumber=" + this.AccountNumber),
				"ClientContent",
				sender =>
				{
					var viewmodel = (sender as AccountportaitInfoViewModel);
					if (viewmodel != null)
					{
						// A confirmation sets IsUserPersonEdited and copies only the owner fields
						// into the working copy, leaving the bank details untouched.
						viewmodel.ConfirmComplated += (param) =>
						{
							IsUserPersonEdited = true;
							var result = param;
							if (result != null) {
								BankCardModel.BankCardUser = result.BankCardUser;
								BankCardModel.PersonID = result.PersonID;
								BankCardModel.AddPerson = result.AddPerson;
							}
						};
					}
				},this.curCurrent);
		}
		/// <summary>
		/// Sends the working model's AccountNumber as "bankcard0". That number equals AccountNumber
		/// for the placeholder model, but comes from the node when "data" was mapped.
		/// </summary>
		private void NaviAccountportaitDealCommandExecute(object obj) {
			this.IsShowExtendToDiagrimButton = false;
			this.IsShowOkButton = false;
			this.NavigationService.Navigate(
			new Uri("tortavio://AccountportaitDetailViewModel?taskid=" + this.TaskId + "&bankcard0=" + this.BankCardModel.AccountNumber),
				"ClientContent",
				null);
		}
		/// <summary>
		/// The counterparty page is the only place the extend button can show, and it needs
		/// CanEdit. Its view model is kept for ConfirmExecute.
		/// </summary>
		private void NaviAccountportaitRivalCommandExecute(object obj) {
			if (this.CanEdit)
			{
				this.IsShowExtendToDiagrimButton = true;
			}
			this.IsShowOkButton = false;
			this.NavigationService.Navigate(
			new Uri("tortavio://AccountportaitRivalViewModel?taskid=" + this.TaskId + "&accountnumber=" + this.AccountNumber),
				"ClientContent",
				para =>
				{
					var viewmodel = (para as AccountportaitRivalViewModel);
					if (viewmodel != null)
					{
						this.currentAccountportaitRivalViewModel = viewmodel;
					}
				}, this.curCurrent);
		}

		#endregion
		private void CloseCommandExecute(object obj)
		{
			// Closes without raising any callback, so staged owner changes are discarded.
			Windowbase.Close();
		}
		/// <summary>
		/// Set only by the info page's confirm handler, and it gates every effect of OK except
		/// closing.
		/// </summary>
		private bool IsUserPersonEdited = false;
		/// <summary>
		/// When Souce_bankCardModel is null because no "data" was passed, confirming an owner
		/// change and then pressing OK only raises the confirm callback.
		/// </summary>
		private void OkCommandExecute(object obj)
		{
			if (IsUserPersonEdited)
			{
				// For example, source PersonID "P1" and working "P2" copy the user, PersonID and
				// AddPerson back to the source. Equal ids skip the copy, but the callback is still
				// raised.
				if (this.Souce_bankCardModel != null && this.Souce_bankCardModel.PersonID != BankCardModel.PersonID) {
					this.Souce_bankCardModel.BankCardUser = this.BankCardModel.BankCardUser;
					this.Souce_bankCardModel.PersonID = this.BankCardModel.PersonID;
					this.Souce_bankCardModel.AddPerson = this.BankCardModel.AddPerson;
				}
				if (ConfirmComplated != null)
				{
					this.ConfirmComplated(BankCardModel);
				}
			}

			this.Windowbase.Close();
		}
		AccountportaitRivalViewModel currentAccountportaitRivalViewModel = null;
		/// <summary>
		/// 确定 扩展到画布
		/// </summary>
		/// <param name="obj"></param>
		private void ConfirmExecute(object obj)
		{
			// Collects the cards to add to the diagram. It stays empty when the counterparty page
			// was never opened.
			List<BankCardStaticModel> newlist = new List<BankCardStaticModel>();
			if (this.currentAccountportaitRivalViewModel != null)
			{
				// Only rows that are both checked and enabled are extended.
				var selectedlist = this.currentAccountportaitRivalViewModel.BankCardInfoModelList.Where(p => p.IsChecked && p.IsEnabled).ToList();
				selectedlist.ForEach(p =>
				{
					// Makes one service call per selected row. A row whose lookup returns null is
					// skipped rather than failing the batch.
					var model = RelationshipServiceProxy.Instance.GetBankCardInfo(p.TaskId,p.Id);
					if (model != null)
					{
						// The service result is mapped to BankCardStaticDto before binding,
						// because BindToModel takes that type.
						var tobankcard =BankCardStaticModel.BindToModel(model.MapTo< BankCardStaticDto >());
						newlist.Add(tobankcard);
					}
				});
			}
			// With an empty list, no callback is raised, and the window closes in either case.
			if (newlist.Count > 0)
			{
				if (ExtendToDiagrimComplated != null)
				{
					this.ExtendToDiagrimComplated(newlist);
				}
			}
			this.Windowbase.Close();
		}
	}
}
