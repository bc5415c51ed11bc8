/*
 * Provides one shared add/edit view and a generic view model that the area code, BankAttribution,
 * CallAttribution, base station code, TeFuHao, phone user and bank account records reuse. InitParm
 * takes an optional "id", and Initialized then calls LoadData, which fetches that record through
 * Load and ToModel or starts a new TModel. On confirm, PageModel goes through ToDto and Save runs
 * off the UI thread. The callback stores the returned id, raises ConfirmComplated and closes the
 * window on the UI thread. Subclasses supply only the four service and mapping methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 基础数据的添加/编辑界面（各基础数据共用）
    /// </summary>
    public partial class BaseInfoEditView : UserControl
    {
        public BaseInfoEditView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 基础数据的添加/编辑：编辑时按 id 从服务重新读取一份记录，确定时整条保存，保存成功后通知列表并关闭窗口。
    /// </summary>
    public abstract class BaseInfoEditViewModel<TModel, TDto> : BaseAddEditViewModel<TModel> where TModel : BaseManageModel, new()
    {
        /// <summary>
        /// Set only by InitParm from the "id" parameter; null or empty means a new record is being
        /// added.
        /// </summary>
        private string id;

        /// <summary>
        /// 界面编辑的记录（一条）
        /// </summary>
        public ObservableCollection<TModel> EditItems { get; } = new ObservableCollection<TModel>();

        /// <summary>
        /// Fetches the record with the given id from the service; a null result makes LoadData
        /// start a blank TModel instead.
        /// </summary>
        protected abstract TDto Load(string id);

        /// <summary>
        /// Sends the dto to the service and returns the saved record's id; a null or empty id is
        /// treated as a failed save.
        /// </summary>
        protected abstract string Save(TDto dto);

        protected abstract TModel ToModel(TDto dto);

        protected abstract TDto ToDto(TModel model);

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // Any non-null value is accepted and turned into text with ToString, so an id passed
            // as a number or a Guid works as well.
            if (param != null && param.ContainsKey("id") && param["id"] != null)
            {
                id = param["id"].ToString();
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // The record loads only after base.Initialized has run, so the base setup is complete
            // before PageModel is filled.
            LoadData();
        }

        protected override void LoadData()
        {
            if (!string.IsNullOrEmpty(id))
            {
                var dto = Load(id);
                // A record the service no longer returns falls through to the new-record branch
                // below, so editing such an id opens an empty form.
                if (dto != null)
                {
                    PageModel = ToModel(dto);
                }
            }
            // Also covers the case with no id at all. A PageModel that is already non-null is
            // kept, and only a null one is replaced.
            if (PageModel == null)
            {
                PageModel = new TModel();
            }
            // EditItems always ends with PageModel as its one element, so bindings to EditItems
            // see the current record.
            EditItems.Clear();
            EditItems.Add(PageModel);
        }

        protected override void ConfirmExecute(object obj)
        {
            // IsBusy stays true until the save callback runs.
            IsBusy = true;
            // ToDto runs here on the calling thread before the background call starts; only Save
            // runs in the background.
            var dto = ToDto(PageModel);
            ProxyFactory.CreateAsyncProxy<string>().BeginInvoke(() => Save(dto), SaveBaseInfoComplated);
        }

        protected override void SaveBaseInfoComplated(IAsyncResult ar, ProxyAsync<string>.AsyncTask fun)
        {
            try
            {
                // EndInvoke rethrows any error from Save, and the catch below logs it together
                // with the operation's Name.
                var newId = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // PageModel, the dialog and the window are touched only on the UI thread.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    // An empty id is reported as a failure, and the window stays open.
                    if (string.IsNullOrEmpty(newId))
                    {
                        ToolDialog.ShowInfo(Name + "失败！");
                        return;
                    }
                    // The id from the service is stored before listeners are told, so
                    // ConfirmComplated handlers see the saved id.
                    PageModel.Id = newId;
                    ConfirmComplated?.Invoke(true);
                    Windowbase.Close();
                });
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowCommunicationError(ex, Name + "失败！");
            }
            // Runs on the callback thread whether the save succeeded, returned no id or threw.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Every subclass below registers against the same BaseInfoEditView under its own name and
    /// differs only in the service methods and mappings it supplies.
    /// </summary>
    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddNationalAreaCodeViewModel")]
    public class AddNationalAreaCodeViewModel : BaseInfoEditViewModel<AreaCodeModel, AreaCodeDto>
    {
        protected override AreaCodeDto Load(string id) => RelationshipDepictProxy.Instance.GetAreaCodeInfo(id);
        protected override string Save(AreaCodeDto dto) => RelationshipDepictProxy.Instance.SaveAreaCodeInfo(dto);
        protected override AreaCodeModel ToModel(AreaCodeDto dto) => AreaCodeModel.MapToModel(dto);
        /// <summary>
        /// CodeType is written onto PageModel itself, not only onto the dto, so the edited model
        /// carries 1 from here on.
        /// </summary>
        protected override AreaCodeDto ToDto(AreaCodeModel model)
        {
            // 国内区号
            model.CodeType = 1;
            return model.MapToDto();
        }
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddInternationalAreaCodeViewModel")]
    public class AddInternationalAreaCodeViewModel : BaseInfoEditViewModel<AreaCodeModel, AreaCodeDto>
    {
        protected override AreaCodeDto Load(string id) => RelationshipDepictProxy.Instance.GetAreaCodeInfo(id);
        protected override string Save(AreaCodeDto dto) => RelationshipDepictProxy.Instance.SaveAreaCodeInfo(dto);
        protected override AreaCodeModel ToModel(AreaCodeDto dto) => AreaCodeModel.MapToModel(dto);
        /// <summary>
        /// Same as the domestic case except that the code type is 2; both use the same Get and Save
        /// service calls.
        /// </summary>
        protected override AreaCodeDto ToDto(AreaCodeModel model)
        {
            // 国际区号
            model.CodeType = 2;
            return model.MapToDto();
        }
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddBankAttributionViewModel")]
    public class AddBankAttributionViewModel : BaseInfoEditViewModel<BankAttributionModel, BankAttributionDto>
    {
        protected override BankAttributionDto Load(string id) => RelationshipDepictProxy.Instance.GetBankAttributionById(id);
        protected override string Save(BankAttributionDto dto) => RelationshipDepictProxy.Instance.SaveBankAttribution(dto);
        /// <summary>
        /// Converts with the generic MapTo in both directions, while the other record kinds use
        /// their own MapToModel and MapToDto.
        /// </summary>
        protected override BankAttributionModel ToModel(BankAttributionDto dto) => dto.MapTo<BankAttributionModel>();
        protected override BankAttributionDto ToDto(BankAttributionModel model) => model.MapTo<BankAttributionDto>();
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddCallAttributionViewModel")]
    public class AddCallAttributionViewModel : BaseInfoEditViewModel<CallAttributionModel, CallAttributionDto>
    {
        protected override CallAttributionDto Load(string id) => RelationshipDepictProxy.Instance.GetCallAttributionById(id);
        protected override string Save(CallAttributionDto dto) => RelationshipDepictProxy.Instance.SaveCallAttribution(dto);
        protected override CallAttributionModel ToModel(CallAttributionDto dto) => CallAttributionModel.MapToModel(dto);
        protected override CallAttributionDto ToDto(CallAttributionModel model) => model.MapToDto();
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddTelecomBaseStationCodeViewModel")]
    public class AddTelecomBaseStationCodeViewModel : BaseInfoEditViewModel<BaseStationCodeModel, JZMDto>
    {
        protected override JZMDto Load(string id) => RelationshipDepictProxy.Instance.GetBaseStationCode(id);
        protected override string Save(JZMDto dto) => RelationshipDepictProxy.Instance.SaveBaseStationCode(dto);
        protected override BaseStationCodeModel ToModel(JZMDto dto) => BaseStationCodeModel.MapToModel(dto);
        protected override JZMDto ToDto(BaseStationCodeModel model) => model.MapToDto();
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddTeFuHaoInfoViewModel")]
    public class AddTeFuHaoInfoViewModel : BaseInfoEditViewModel<TeFuHaoModel, TeFuHaoInfoDto>
    {
        protected override TeFuHaoInfoDto Load(string id) => RelationshipDepictProxy.Instance.GetTeFuHaoInfo(id);
        protected override string Save(TeFuHaoInfoDto dto) => RelationshipDepictProxy.Instance.SaveTeFuHaoInfo(dto);
        protected override TeFuHaoModel ToModel(TeFuHaoInfoDto dto) => TeFuHaoModel.MapToModel(dto);
        protected override TeFuHaoInfoDto ToDto(TeFuHaoModel model) => model.MapToDto();
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddPhoneUserInfoViewModel")]
    public class AddPhoneUserInfoViewModel : BaseInfoEditViewModel<PhoneUserInfoModel, PhoneUserInfoDto>
    {
        protected override PhoneUserInfoDto Load(string id) => RelationshipDepictProxy.Instance.GetPhoneUserInfo(id);
        protected override string Save(PhoneUserInfoDto dto) => RelationshipDepictProxy.Instance.SavePhoneUserInfo(dto);
        protected override PhoneUserInfoModel ToModel(PhoneUserInfoDto dto) => PhoneUserInfoModel.MapToModel(dto);
        protected override PhoneUserInfoDto ToDto(PhoneUserInfoModel model) => model.MapToDto();
    }

    [RegisterViewModelUrl(typeof(BaseInfoEditView), "AddOpenAccountViewModel")]
    public class AddOpenAccountViewModel : BaseInfoEditViewModel<BankAccountInfoModel, BankCardUserInfoDto>
    {
        protected override BankCardUserInfoDto Load(string id) => RelationshipDepictProxy.Instance.GetBankAccountInfoById(id);
        protected override string Save(BankCardUserInfoDto dto) => RelationshipDepictProxy.Instance.SaveBankAccountInfo(dto);
        protected override BankAccountInfoModel ToModel(BankCardUserInfoDto dto) => BankAccountInfoModel.MapToModel(dto);
        protected override BankCardUserInfoDto ToDto(BankAccountInfoModel model) => model.MapToDto();
    }
}
