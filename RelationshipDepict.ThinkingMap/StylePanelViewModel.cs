/*
 * Backs a style panel with two paged lists of style models, PersonStyleList for DataEnum.人员 styles
 * and TextStyleList for DataEnum.主题 styles, filled from ThinkingMapStyleCache in pages of
 * loadMoreCount. Each DTO passes through ThinkingMapStyleDtoToModel, which copies its fields,
 * pulls first-level node styles from StyleRuleManager and wires each item's commands back to this
 * view model's handlers. After a load, SetPersonDefault or SetTextDefault marks the default item,
 * and ShowLoadMore decides whether the load-more control stays visible. A StyleListFreshEvent on
 * the message bus rebuilds both lists, and Dispose drops that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using EvroNix.Controls;
using Telerik.Windows.Controls;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Refresh, delete and set-default all do nothing until DiagramId is set.
    /// </summary>
    [RegisterViewModelUrl(typeof(StylePanelView))]
    public class StylePanelViewModel : HViewModelBase
    {
        /// <summary>
        /// Last cache index loaded into PersonStyleList; 9 means the first page 0..9 counts as
        /// loaded, so the first load-more asks for 10..19, and StyleListFresh reloads 0..pEndIndex
        /// so a refresh keeps every page already opened.
        /// </summary>
        int pEndIndex = 9;
        /// <summary>
        /// Last index requested for the text list, written by TextStyleListLoadMore and
        /// TextStyleListFresh.
        /// </summary>
        int tEndIndex = 9;

        /// <summary>
        /// Page size: a load-more starting at 10 ends at 10 + 10 - 1 = 19.
        /// </summary>
        int loadMoreCount = 10;

        public StylePanelViewModel()
        {
            // StyleListFresh stays subscribed until Dispose is called.
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            TextStyleList = new ObservableCollection<ThinkingMapStyleModel>();
        }

        public string DiagramId { get; set; }

        private ObservableCollection<ContextMenuItem> _StyleContextMenu;
        public ObservableCollection<ContextMenuItem> StyleContextMenu
        {
            get { return this._StyleContextMenu; }
            set
            {
                this._StyleContextMenu = value;
                OnPropertyChanged("StyleContextMenu");
            }
        }

        public DataEnum StyleDataEnum { get; set; }

        public string PersonDefaultStyleId { get; set; }

        public string TextDefaultStyleId { get; set; }


        private ObservableCollection<ThinkingMapStyleModel> _PersonStyleList;

        public ObservableCollection<ThinkingMapStyleModel> PersonStyleList
        {
            get { return _PersonStyleList; }
            set
            {
                _PersonStyleList = value;
                OnPropertyChanged("PersonStyleList");
            }
        }



        private ObservableCollection<ThinkingMapStyleModel> _TextStyleList;

        public ObservableCollection<ThinkingMapStyleModel> TextStyleList
        {
            get { return _TextStyleList; }
            set
            {
                _TextStyleList = value;
                OnPropertyChanged("TextStyleList");
            }
        }

        private bool _IsPersonLoadMoreShow;

        public bool IsPersonLoadMoreShow
        {
            get { return _IsPersonLoadMoreShow; }
            set
            {
                _IsPersonLoadMoreShow = value;
                OnPropertyChanged("IsPersonLoadMoreShow");
            }
        }

        private bool _IsTextLoadMoreShow;

        public bool IsTextLoadMoreShow
        {
            get { return _IsTextLoadMoreShow; }
            set
            {
                _IsTextLoadMoreShow = value;
                OnPropertyChanged("IsTextLoadMoreShow");
            }
        }

        /// <summary>
        /// Stores the id and re-marks the person list at once so the matching item shows as
        /// default.
        /// </summary>
        public void SetPersonDefaultId(string personDefaultId)
        {
            PersonDefaultStyleId = personDefaultId;
            SetPersonDefault();
        }

        public void SetTextDefaultId(string textDefaultIds)
        {
            TextDefaultStyleId = textDefaultIds;
            SetTextDefault();
        }

        /// <summary>
        /// With no default id, each system-preinstalled item is marked default and the others are
        /// not; otherwise only the item whose Id matches is marked. Example: empty id with items
        /// [system A, custom B] marks A only; id equal to B's Id marks B only.
        /// </summary>
        public void SetPersonDefault()
        {
            if (PersonStyleList != null)
            {
                foreach (var item in PersonStyleList)
                {
                    if (string.IsNullOrEmpty(PersonDefaultStyleId))
                    {
                        item.SetDefault(item.IsSystemPreinstall);
                    }
                    else if (PersonDefaultStyleId == item.Id)
                    {
                        item.SetDefault(true);
                    }
                    else
                    {
                        item.SetDefault(false);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as SetPersonDefault applied to TextStyleList, which must be non-null; the
        /// constructor sets it and each replacement assigns a new collection.
        /// </summary>
        public void SetTextDefault()
        {
            foreach (var item in TextStyleList)
            {
                if (string.IsNullOrEmpty(TextDefaultStyleId))
                {
                    item.SetDefault(item.IsSystemPreinstall);
                }
                else if (TextDefaultStyleId == item.Id)
                {
                    item.SetDefault(true);
                }
                else
                {
                    item.SetDefault(false);
                }
            }
        }

        public void PersonStyleListLoadMore()
        {
            // The next page starts after the last loaded cache index, so with 0..9 loaded the
            // request is for indexes 10..19.
            int startIndex = pEndIndex + 1;
            int endIndex = startIndex + loadMoreCount - 1;
            // Near the end of the cache fewer DTOs than the page size may come back; ShowLoadMore
            // uses that shortfall to hide the control.
            IEnumerable<ThinkingMapStyleDto> moreStyleDtoList = ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.人员);
            foreach (var item in moreStyleDtoList)
            {
                PersonStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }

            // Works on a copy so the diagram's default style can be moved to the front; the result
            // then replaces PersonStyleList as a new collection.
            var copyPersonList = PersonStyleList.ToList();
            var defaultPersonDtoStyle = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramId, DataEnum.人员);
            if (defaultPersonDtoStyle != null)
            {
                var defualtModel = ThinkingMapStyleDtoToModel(defaultPersonDtoStyle);
                // Drops any copy of the default already in the list so it appears once, at index
                // 0.
                copyPersonList.RemoveAll((t) =>
                {
                    return t.Id == defualtModel.Id;
                });
                copyPersonList.Insert(0, defualtModel);
            }
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>(copyPersonList);
            SetPersonDefault();
            // Recorded after the merge so the next load-more starts at endIndex + 1.
            pEndIndex = endIndex;
            // The default inserted above may be a system style, which no page counts.
            ShowLoadMore(PersonStyleList.Where(t => !t.IsSystemPreinstall), DataEnum.人员, endIndex);
        }

        public void TextStyleListLoadMore()
        {
            // Text paging starts at the current item count, so 10 loaded items request indexes
            // 10..19.
            int startIndex = TextStyleList.Count;
            int endIndex = startIndex + loadMoreCount - 1;
            IEnumerable<ThinkingMapStyleDto> moreStyleDtoList = ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.主题);
            foreach (var item in moreStyleDtoList)
            {
                TextStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            SetTextDefault();
            tEndIndex = endIndex;
            ShowLoadMore(TextStyleList, DataEnum.主题, endIndex);
        }

        /// <summary>
        /// Without a DiagramId nothing reloads; the person list reloads 0..pEndIndex and the text
        /// list reloads a fixed 0..30.
        /// </summary>
        public void StyleListFresh(object sender, MessageEventArgs args)
        {
            if (!string.IsNullOrEmpty(DiagramId))
            {
                PersonStyleListFresh(0, pEndIndex);
                TextStyleListFresh(0, 30);
            }
        }

        /// <summary>
        /// Replaces the collection rather than clearing it, so bindings pick up the new instance.
        /// </summary>
        private void PersonStyleListFresh(int startIndex, int endIndex)
        {
            PersonStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            IEnumerable<ThinkingMapStyleDto> moreStyleDtoList = ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.人员);
            foreach (var item in moreStyleDtoList)
            {
                PersonStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            SetPersonDefault();
            pEndIndex = endIndex;
            // Here every item is counted, system styles included.
            ShowLoadMore(PersonStyleList, DataEnum.人员, endIndex);
        }

        private void TextStyleListFresh(int startIndex, int endIndex)
        {
            // Text items get their default flag during ThinkingMapStyleDtoToModel.
            TextStyleList = new ObservableCollection<ThinkingMapStyleModel>();
            IEnumerable<ThinkingMapStyleDto> moreStyleDtoList = ThinkingMapStyleCache.Instance.GetStyleByIndex(startIndex, endIndex, DataEnum.主题);
            foreach (var item in moreStyleDtoList)
            {
                TextStyleList.Add(ThinkingMapStyleDtoToModel(item));
            }
            tEndIndex = endIndex;
            ShowLoadMore(TextStyleList, DataEnum.主题, endIndex);
        }

        /// <summary>
        /// Shows the load-more control only when the list holds exactly endIndex + 1 items, meaning
        /// every index up to endIndex came back and more may exist. Example: endIndex 19 with 20
        /// models shows it, 14 models hides it. Other DataEnum values change neither flag.
        /// </summary>
        private void ShowLoadMore(IEnumerable<ThinkingMapStyleModel> models, DataEnum dataEnum, int endIndex)
        {
            switch (dataEnum)
            {
                case DataEnum.主题:
                    if (endIndex == models.Count() - 1)
                    {
                        IsTextLoadMoreShow = true;
                    }
                    else
                    {
                        IsTextLoadMoreShow = false;
                    }
                    break;
                case DataEnum.人员:
                    if (endIndex == models.Count() - 1)
                    {
                        IsPersonLoadMoreShow = true;
                    }
                    else
                    {
                        IsPersonLoadMoreShow = false;
                    }
                    break;
            }
        }

        private ICommand _StyleApplyCommand;

        public ICommand StyleApplyCommand
        {
            get { return _StyleApplyCommand; }
            set
            {
                _StyleApplyCommand = value;
                OnPropertyChanged("StyleApplyCommand");
            }
        }

        public ICommand ModifyNameCommand { get; set; }

        private void ModifyNameCommandExecute(object obj)
        {
            // Arguments that are not a ThinkingMapStyleModel are ignored.
            ThinkingMapStyleModel selectedModel = obj as ThinkingMapStyleModel;
            if (selectedModel != null)
            {
                // Only the item whose Id matches becomes editable, in either list; every other
                // item in both lists goes back to read-only, so one name is edited at a time.
                foreach (var item in PersonStyleList)
                {
                    if (selectedModel.Id == item.Id)
                    {
                        item.IsNameReadOnly = false;
                    }
                    else
                    {
                        item.IsNameReadOnly = true;
                    }
                }
                foreach (var item in TextStyleList)
                {
                    if (selectedModel.Id == item.Id)
                    {
                        item.IsNameReadOnly = false;
                    }
                    else
                    {
                        item.IsNameReadOnly = true;
                    }
                }
            }
        }

        private void DeleteStyleCommandExecute(object obj)
        {
            // Nothing happens without an argument or a DiagramId.
            if (obj == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(DiagramId))
            {
                return;
            }
            var delModel = obj as ThinkingMapStyleModel;
            try
            {
                // Only the cache entry is deleted here; this method leaves both lists as they are.
                ThinkingMapStyleCache.Instance.Delete(delModel.Id);
            }
            catch (Exception ex)
            {
                // MiverioException messages are shown as they are; any other error gets a generic
                // message.
                if (ex is MiverioException)
                {
                    ExceptionHelper.Show(ex, ex.Message);
                }
                else
                {
                    ExceptionHelper.Show(ex, "删除风格失败");
                }
                // Each failure is logged after its message is shown, whichever message was used.
                ExceptionHelper.CatchAndLog(ex);
            }
        }



        private void SetDefaultStyleCmmandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(DiagramId))
            {
                return;
            }
            var setModel = obj as ThinkingMapStyleModel;
            try
            {
                // The default is persisted first; if this throws, the switch is skipped and the
                // local default flags stay as they were.
                StyleRuleManager.Instance.SetDefualtStyleData(DiagramId, setModel.Id);
                // Only the list matching the style's type is re-marked.
                switch (setModel.StyleType)
                {
                    case DataEnum.主题:
                        SetTextDefaultId(setModel.Id);
                        break;
                    case DataEnum.人员:
                        SetPersonDefaultId(setModel.Id);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ex is MiverioException)
                {
                    ExceptionHelper.Show(ex, ex.Message);
                }
                else
                {
                    ExceptionHelper.Show(ex, "设置默认风格失败");
                }
                ExceptionHelper.CatchAndLog(ex);
            }
        }



        /// <summary>
        /// Each model's commands are bound to this view model's handlers, so item buttons act on
        /// these lists.
        /// </summary>
        private ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            var model = new ThinkingMapStyleModel()
            {
                Id = dto.Id,
                ApplyTime = dto.ApplyTime,
                CreateTime = dto.CreateTime,
                Sort = dto.Sort,
                Ico = dto.Ico,
                IsSystemPreinstall = dto.IsSystemPreinstall,
                Name = dto.Name,
                ModifyTime = dto.ModifyTime,
                StyleType = (DataEnum)dto.StyleType,
                SetDefaultStyleCommand = new DelegateCommand(SetDefaultStyleCmmandExecute),
                DeleteStyleCommand = new DelegateCommand(DeleteStyleCommandExecute),
                ModifyNameCommand = new DelegateCommand(ModifyNameCommandExecute),
            };

            var contentModel = StyleRuleManager.Instance.GetStyleData(dto);
            if (contentModel != null)
            {
                // Only the first-level node's styles are copied; First throws when contentModel
                // has no node at NodeLevelEnum.First, which stops the caller's load.
                foreach (var item in contentModel.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles)
                {
                    model.Styles.Add(item);
                }
            }
            // Text items get a TextInfoModel with the style name as preview text and their default
            // flag set here; person items are flagged later by SetPersonDefault.
            if (model.StyleType == DataEnum.主题)
            {
                model.ObjectSource = new TextInfoModel() { SubjectText = model.Name };
                if (string.IsNullOrEmpty(TextDefaultStyleId))
                {
                    model.SetDefault(model.IsSystemPreinstall);
                }
                else if (TextDefaultStyleId == model.Id)
                {
                    model.SetDefault(true);
                }
            }
            return model;
        }

        /// <summary>
        /// Removes the bus subscription made in the constructor.
        /// </summary>
        public void Dispose()
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
        }
    }
}
