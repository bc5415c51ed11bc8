/*
 * Builds one new record out of several of the same kind (company, place, event, custom, goods,
 * network or transport), for use in the relationship diagram's merge. Each method creates a fresh
 * model with this view model's TaskId, OperationType.New and a new Guid Id, so the result is a
 * separate entity, not one of its sources. Blank text values are dropped, duplicates are removed,
 * and the rest are joined with ";" in list order. Single-valued fields such as Icon come from the
 * first source that has one. The company merge also pools tags, persons and organization charts.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图主页面的ViewModel
    /// </summary>
    public partial class RelationDiagramViewModel: HViewModelBase
    {
        #region 业务合并相关
        /// <summary>
        /// 企业业务信息合并
        /// </summary>
        private CompanyInfoModel GetMergeCompany(List<CompanyInfoModel> companyModelList)
        {
            // The company model is initialised before any field is set, then given its own
            // identity, so later assignments overwrite whatever Initial put there.
            var virMergeCompanyModel = new CompanyInfoModel();
            virMergeCompanyModel.Initial();
            virMergeCompanyModel.TaskId = this.TaskId;
            virMergeCompanyModel.OperationType = OperationType.New;
            virMergeCompanyModel.Id = Guid.NewGuid().ToString();

            // Distinct compares strings exactly and keeps first-seen order. For example, names
            // "Alpha", " ", "Beta", "Alpha" give "Alpha;Beta", while "alpha" and "Alpha" would
            // both be kept. An empty list yields an empty Name.
            var companyNames = companyModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeCompanyModel.Name = String.Join(";", companyNames);

            var companyRemarks =
                companyModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeCompanyModel.Remark = String.Join(";", companyRemarks);

            // State is taken from the first company as it is, even when that value is null. An
            // empty list gives null here.
            virMergeCompanyModel.State = companyModelList.FirstOrDefault()?.State;
            // Unlike State, Icon skips companies without one and uses the first non-null icon in
            // list order.
            virMergeCompanyModel.Icon = companyModelList.FirstOrDefault(T=>T.Icon!=null)?.Icon;
            
            var companyContacts =
                companyModelList.Where(p => !p.Contact.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Contact).Distinct();
            virMergeCompanyModel.Contact = String.Join(";", companyContacts);
            
            var companyPostitions =
                companyModelList.Where(p => !p.Position.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Position).Distinct();
            virMergeCompanyModel.Position = String.Join(";", companyPostitions);
            
            var companyAddress =
                companyModelList.Where(p => !p.Address.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Address).Distinct();
            virMergeCompanyModel.Address = String.Join(";", companyAddress);

            // Tags count as the same when both ColorCode and Content match, because anonymous-type
            // keys compare by value. Only the first tag of each group is kept. For example, red
            // "VIP" from two companies becomes one tag.
            var  tagList=companyModelList.SelectMany(T=>T.TagList).GroupBy(T=>new { T.ColorCode, T.Content }).Select(T=>T.FirstOrDefault());
            virMergeCompanyModel.TagList = new ObservableCollection<TagTitleAplyViewModel>(tagList);
            // Persons are deduplicated by Name alone. Two different people who share a name
            // collapse into the first one met, and their other fields are ignored.
            var personList=companyModelList.SelectMany(T=>T.PersonList).GroupBy(T=>T.Name).Select(T=>T.FirstOrDefault());
            virMergeCompanyModel.PersonList = new ObservableCollection<PersonInfoModel>(personList);
            // Distinct uses the chart type's default equality, so the same chart referenced by
            // several companies counts only once; companies without a chart are skipped.
            var orgDtos = companyModelList.Select(t => t.OrganizationChart).Where(t => t != null).Distinct();
            if (orgDtos.Any())
            {
                // The merged company gets a chart of its own, under its own Id, holding every
                // distinct chart's data in input order; the source companies' charts stay as
                // they are.
                virMergeCompanyModel.OrganizationChart = new Dto.OrganizationChartDto()
                {
                    Id = virMergeCompanyModel.Id,
                    TaskId = this.TaskId,
                    DiagramData = String.Join(";", orgDtos.Select(t => t.DiagramData))
                };
            }

            // Type, like State, comes from the first company without looking further for a
            // non-null value.
            virMergeCompanyModel.Type = companyModelList.FirstOrDefault()?.Type;

            return virMergeCompanyModel;
        }

        /// <summary>
        /// 场所业务信息合并
        /// </summary>
        private PlaceInfoModel GetMergePlace(List<PlaceInfoModel> placeModelList)
        {
            // Places follow the company pattern, including the Initial call, but merge only Name,
            // Remark, Icon, Pic and Address.
            var virMergeCompanyModel = new PlaceInfoModel();

            virMergeCompanyModel.Initial();
            virMergeCompanyModel.TaskId = this.TaskId;
            virMergeCompanyModel.OperationType = OperationType.New;
            virMergeCompanyModel.Id = Guid.NewGuid().ToString();

            var placeNames = placeModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeCompanyModel.Name = String.Join(";", placeNames);

            var placeRemarks =
                placeModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeCompanyModel.Remark = String.Join(";", placeRemarks);

            virMergeCompanyModel.Icon = placeModelList.FirstOrDefault(T => T.Icon != null)?.Icon;
            // Pic is chosen separately from Icon, so the two can come from different source
            // places.
            virMergeCompanyModel.Pic = placeModelList.FirstOrDefault(T => T.Pic != null)?.Pic;

            var placeAddress =
                placeModelList.Where(p => !p.Address.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Address).Distinct();
            // Addresses from several places end up in one ";"-separated string, for example "North
            // St;South St".
            virMergeCompanyModel.Address = String.Join(";", placeAddress);

            return virMergeCompanyModel;
        }

        /// <summary>
        /// 事件业务信息合并
        /// </summary>
        private EventInfoModel GetMergeEvent(List<EventInfoModel> eventModelList)
        {
            // Events get their identity through an object initializer and, unlike companies and
            // places, no Initial call is made before the fields are filled.
            var virMergeEventModel = new EventInfoModel()
            {
                TaskId = this.TaskId,
                OperationType = OperationType.New,
                Id = Guid.NewGuid().ToString()

            };

            var eventNames = eventModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeEventModel.Name = String.Join(";", eventNames);

            var eventRemarks =
                eventModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeEventModel.Remark = String.Join(";", eventRemarks);

            virMergeEventModel.Icon = eventModelList.FirstOrDefault(T => T.Icon != null)?.Icon;
            // EventTime is the first one set in list order, not the earliest or latest time. If no
            // event has a time, the merged event has none.
            virMergeEventModel.EventTime = eventModelList.Where(p => p.EventTime.HasValue).FirstOrDefault()?.EventTime;

            return virMergeEventModel;
        }

        /// <summary>
        /// 自定义业务信息合并
        /// </summary>
        private CustomInfoModel GetMergeCustom(List<CustomInfoModel> customModelList)
        {
            // Custom records merge only Name, Remark and Icon. Any other fields keep whatever the
            // new CustomInfoModel starts with.
            var virMergeCustomModel = new CustomInfoModel()
            {
                TaskId = this.TaskId,
                OperationType = OperationType.New,
                Id = Guid.NewGuid().ToString()

            };

            var customNames = customModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeCustomModel.Name = String.Join(";", customNames);

            var customRemarks =
                customModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeCustomModel.Remark = String.Join(";", customRemarks);

            // The first custom record with a non-null Icon supplies it. When none has one, Icon
            // stays null.
            virMergeCustomModel.Icon = customModelList.FirstOrDefault(T => T.Icon != null)?.Icon;

            return virMergeCustomModel;
        }

        /// <summary>
        /// 物品业务信息合并
        /// </summary>
        private GoodsInfoModel GetMergeGoods(List<GoodsInfoModel> goodsModelList)
        {
            // Goods merge the same three fields as custom records, with blank names and remarks
            // dropped before joining.
            var virMergeGoodsModel = new GoodsInfoModel()
            {
                TaskId = this.TaskId,
                OperationType = OperationType.New,
                Id = Guid.NewGuid().ToString()

            };

            var goodNames = goodsModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeGoodsModel.Name = String.Join(";", goodNames);

            var goodRemarks =
                goodsModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeGoodsModel.Remark = String.Join(";", goodRemarks);

            virMergeGoodsModel.Icon = goodsModelList.FirstOrDefault(T => T.Icon != null)?.Icon;

            return virMergeGoodsModel;
        }

        /// <summary>
        /// 网络业务信息合并
        /// </summary>
        private NetworkInfoModel GetMergeNetWork(List<NetworkInfoModel> networkModelList)
        {
            // Network records are merged the same way, so a network node that stands for several
            // sources shows all their distinct names joined by ";".
            var virMergeNetworkModel = new NetworkInfoModel()
            {
                TaskId = this.TaskId,
                OperationType = OperationType.New,
                Id = Guid.NewGuid().ToString()

            };

            var networkNames = networkModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeNetworkModel.Name = String.Join(";", networkNames);

            var networkRemarks =
                networkModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeNetworkModel.Remark = String.Join(";", networkRemarks);

            virMergeNetworkModel.Icon = networkModelList.FirstOrDefault(T => T.Icon != null)?.Icon;

            return virMergeNetworkModel;
        }

        /// <summary>
        /// 交通业务信息合并
        /// </summary>
        private TransportInfoModel GetMergeTransport(List<TransportInfoModel> transportModelList)
        {
            // Transport records merge only Name, Remark and Icon. Duplicate names across the list
            // appear once, in the order first seen.
            var virMergeTransportModel = new TransportInfoModel()
            {
                TaskId = this.TaskId,
                OperationType = OperationType.New,
                Id = Guid.NewGuid().ToString()

            };

            var transportNames = transportModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            virMergeTransportModel.Name = String.Join(";", transportNames);

            var transportRemarks =
                transportModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            virMergeTransportModel.Remark = String.Join(";", transportRemarks);

            // As in the other merges, Icon is the first non-null one in list order, so reordering
            // the input list can change which icon the merged node shows.
            virMergeTransportModel.Icon = transportModelList.FirstOrDefault(T => T.Icon != null)?.Icon;

            return virMergeTransportModel;
        }
        #endregion
    }
}
