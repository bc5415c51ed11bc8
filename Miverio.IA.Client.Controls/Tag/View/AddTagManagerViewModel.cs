/*
 * Drives a paged tag-management window with three tag categories, each shown in its own
 * collection. Setting Type, normally from InitParm, picks the tab. A tab change resets to page 1
 * and calls GetSurveyArchiveListByPage, which fetches one page from CustomTagClient, merges it
 * into the allTagModels cache, hides queued deletions, fills the active tab's collection and
 * rebuilds the pager through FlushPageData. The delete commands only remove rows from view and
 * queue them in deleteTagModels. ConfirmExecute validates the cached edits, then sends one delete
 * batch and one edit batch to SaveTags on a background task and closes the window when that
 * succeeds.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System;
using System.Threading.Tasks;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto.Custom;

namespace Miverio.IA.Client.Controls.Tag.View
{
    /// <summary>
    /// AddTagManagerViewModel
    /// </summary>
    [RegisterViewModelUrl(typeof(AddTagManagerView), "AddTagManagerViewModel", false)]
    public class AddTagManagerViewModel : RsWindowBase
    {
        /// <summary>
        /// Invoked by callers wanting the save outcome; not raised in the code shown.
        /// </summary>
        public Action<bool> ConfirmComplated = null;

        /// <summary>
        /// Sets the window caption and a fixed 780 by 630 size, then binds each command to its
        /// handler; no tag data loads until a tab is chosen.
        /// </summary>
        public AddTagManagerViewModel()
        {
            this.Name = "标签管理";
            this.Height = 630;
            this.Width = 780;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            ArchiveTagTagDeleteCommand = new DelegateCommand(ArchiveTagTagDeleteCommandExecute);
            RecordRowsTagDeleteCommand= new DelegateCommand(RecordRowsTagDeleteExecute);
            ObjectTagTagDeleteCommand = new DelegateCommand(ObjectTagTagDeleteCommandExecute);
            ChangePageCommand = new DelegateCommand(ChangePageCommandExecute);
        }

        /// <summary>
        /// controlpage(类似老电影的时间条 储存上一页 本页 下一页)
        /// </summary>
        private ObservableCollection<PageInfoModel> pageInfoModelList;
        /// <summary>
        /// FlushPageData assigns a new collection after every load, so the pager binding refreshes
        /// through this property change rather than through item changes.
        /// </summary>
        public ObservableCollection<PageInfoModel> PageInfoModelList
        {
            get
            {
                return pageInfoModelList;
            }
            set
            {
                pageInfoModelList = value;
                OnPropertyChanged("PageInfoModelList");
            }
        }
        /// <summary>
        /// The query takes a zero-based index, so CurrentPage is 1-based and passed as CurrentPage
        /// - 1.
        /// </summary>
        private int PageSize { get; set; } = 10;
        /// <summary>
        /// One-based page number, reset to 1 on a tab change and set by the page buttons;
        /// FlushPageData checks the button whose number equals it.
        /// </summary>
        private int CurrentPage { get; set; } = 1;
        /// <summary>
        /// 分页按钮总数
        /// </summary>
        private int PageButtonCount { get; set; } = 9;
        /// <summary>
        /// 记录总数
        /// </summary>
        private int TotalCount { get; set; }


        /// <summary>
        /// 当前Tab页
        /// </summary>
        private string _currentTabName = string.Empty;
        /// <summary>
        /// GetSurveyArchiveListByPage also compares this name to pick both the tag category to
        /// query and the collection to fill.
        /// </summary>
        public string CurrentTabName
        {
            get
            {
                return _currentTabName;
            }
            // Switching tab resets to page 1 and reloads that category; setting the same tab does
            // nothing.
            set
            {
                // The field starts empty, so the first assignment made through Type always
                // triggers a load.
                if (_currentTabName != value)
                {
                    _currentTabName = value;
                    OnPropertyChanged("CurrentTabName");
                    // The page is reset before loading, so the new category starts on its first
                    // page rather than on the previous tab's page number.
                    CurrentPage = 1;
                    GetSurveyArchiveListByPage();

                }
            }
        }

        /// <summary>
        /// Write-only; "0", "1" and "2" select archive, object and record-row tabs, other values
        /// are ignored.
        /// </summary>
        public string Type { set
            {
              // A null value is ignored, and a code outside the three cases falls through the
              // switch and leaves the tab unchanged.
              if(value !=null)
                {
                    switch (value)
                    {
                        case "0":
                            CurrentTabName = "档案";
                            break;
                        case "1":
                            CurrentTabName = "对象";
                            break;
                        case "2":
                            CurrentTabName = "记录行";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each tab binds its own collection and a load replaces only the active one, so the other
        /// tabs keep their last page until they are shown again.
        /// </summary>
        private ObservableCollection<CustomTagForManageModel> archiveItemSource = new ObservableCollection<CustomTagForManageModel>();
        public ObservableCollection<CustomTagForManageModel> ArchiveItemSource
        {
            get
            {
                return archiveItemSource;
            }
            set
            {
                archiveItemSource = value;
                OnPropertyChanged("ArchiveItemSource");
            }
        }

        private ObservableCollection<CustomTagForManageModel> objectItemSource = new ObservableCollection<CustomTagForManageModel>();
        public ObservableCollection<CustomTagForManageModel> ObjectItemSource
        {
            get
            {
                return objectItemSource;
            }
            set
            {
                objectItemSource = value;
                OnPropertyChanged("ObjectItemSource");
            }
        }

        private ObservableCollection<CustomTagForManageModel> recordRowItemSource = new ObservableCollection<CustomTagForManageModel>();
        public ObservableCollection<CustomTagForManageModel> RecordRowItemSource
        {
            get
            {
                return recordRowItemSource;
            }
            set
            {
                recordRowItemSource = value;
                OnPropertyChanged("RecordRowItemSource");
            }
        }
        

        /// <summary>
        /// Cache of every tag seen across pages, keyed by Id, so edits made on one page survive
        /// paging and are saved together.
        /// </summary>
        private List<CustomTagForManageModel> allTagModels = new List<CustomTagForManageModel>();
        /// <summary>
        /// 改变页码
        /// </summary>
        private void ChangePageCommandExecute(object obj)
        {
            // The parameter is the clicked pager entry that FlushPageData built.
            var pageInfoModel = obj as PageInfoModel;
            // Type 0 is a numbered button carrying its page in Content; ellipsis buttons carry
            // their target in HidePageIndex.
            if (pageInfoModel.Type == 0)
            {
                // Numbered entries hold their page as text, so Content is parsed back to an int;
                // for example "7" becomes page 7.
                CurrentPage = int.Parse(pageInfoModel.Content);
            }
            else
            {
                // With 9 buttons and 20 pages, viewing page 10 gives a left ellipsis carrying 5
                // and a right one carrying 15.
                CurrentPage = pageInfoModel.HidePageIndex;
            }
            GetSurveyArchiveListByPage();
        }

        /// <summary>
        /// An unknown tab name leaves an empty page model, whose tag list must still be enumerable.
        /// </summary>
        private void GetSurveyArchiveListByPage()
        {
            CustomTagPageModel Tagmodel = new CustomTagPageModel();
            if (CurrentTabName == "档案")
            {
                // Each category passes its own CustomTagCommon constant with the same page index
                // and page size.
                Tagmodel = CustomTagClient.Instance.GetTagModels(CurrentPage - 1
                    , PageSize
                    , CustomTagCommon.ArchiveTag);
            }
            else if (CurrentTabName == "对象")
            {
                Tagmodel = CustomTagClient.Instance.GetTagModels(CurrentPage - 1
                    , PageSize
                    , CustomTagCommon.ObjectTag);
            }

            else if (CurrentTabName == "记录行")
            {
                Tagmodel = CustomTagClient.Instance.GetTagModels(CurrentPage - 1
                    , PageSize
                    , CustomTagCommon.RecordRowsTag);
            }
            // FlushPageData reads TotalCount as the number of pages, which is why it is taken from
            // the page model's PageCount.
            TotalCount = Tagmodel.PageCount;

            // The fetched page is mapped to manage models before the cache merge, so every item
            // here is a fresh instance.
            var models = Tagmodel.GTagModels.MapToList<CustomTagForManageModel>();
            // The first loaded instance of a tag is kept so the grid binds to the cached, possibly
            // edited object rather than the fresh copy.
            foreach (var item in models)
            {
                //查找缓存里面没有就添加
                if (allTagModels.Find(C => C.Id == item.Id) == null)
                {
                    // Only unseen Ids are added, so a tag edited on an earlier visit keeps its
                    // edits when its page is fetched again.
                    allTagModels.Add(item);
                }
            }
            ObservableCollection<CustomTagForManageModel> tags = new ObservableCollection<CustomTagForManageModel>();
            foreach (var item in models)
            {
                // Tags queued for deletion stay in the cache but are filtered out here, so a
                // deleted row does not reappear when its page is reloaded.
                if (!deleteTagModels.Any(d => d.Id == item.Id))
                {
                    // This lookup always finds a match, because the loop above added every Id in
                    // models that was not yet cached; the grid therefore binds to the cached
                    // instance.
                    tags.Add(allTagModels.Find(C => C.Id == item.Id));
                }
            }
            // Only the active tab's collection is replaced; with an unknown tab name the list is
            // built but assigned nowhere.
            if (CurrentTabName == "档案")
            {
                ArchiveItemSource = tags;
            }
            else if (CurrentTabName == "对象")
            {
                ObjectItemSource = tags;
            }
            else if (CurrentTabName == "记录行")
            {
                RecordRowItemSource = tags;
            }
            // The pager is rebuilt after every load from the page count just stored.
            FlushPageData(CurrentPage);
        }



        /// <summary>
        /// 档案删除
        /// </summary>
        /// <param name="obj"></param>
        private void ArchiveTagTagDeleteCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            CustomTagForManageModel viewModel = obj as CustomTagForManageModel;
            // The dialog names the tag being removed; any result other than true, including
            // cancel, leaves the row in place.
            var result = TORTAVIOMessageBox.ConfirmMessage(TORTAVIOMessageBox.GetCurrentWindow(), "确认", "删除“" + viewModel.Title + "”标签，无法恢复，请谨慎操作！！", "确认", "取消", null, EnLayoutDirectionTypes.LeftToRight);
            if (result == true)
            {
                // Removal only hides it and queues it; nothing is deleted until confirm.
                ArchiveItemSource.Remove(viewModel);
                // deleteTagModels is what GetSurveyArchiveListByPage reads to keep the row hidden
                // and what ConfirmExecute turns into the delete batch.
                deleteTagModels.Add(viewModel);
            }

        }


        /// <summary>
        /// 记录行删除
        /// </summary>
        /// <param name="obj"></param>
        private void RecordRowsTagDeleteExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            CustomTagForManageModel viewModel = obj as CustomTagForManageModel;
            var result = TORTAVIOMessageBox.ConfirmMessage(TORTAVIOMessageBox.GetCurrentWindow(), "确认", "删除“" + viewModel.Title + "”标签，无法恢复，请谨慎操作！！", "确认", "取消", null, EnLayoutDirectionTypes.LeftToRight);
            if (result == true)
            {
                // Same flow as the archive delete, against the record-row collection; the cached
                // instance stays in allTagModels.
                RecordRowItemSource.Remove(viewModel);
                deleteTagModels.Add(viewModel);
            }

        }

        /// <summary>
        /// 对象删除Command
        /// </summary>
        /// <param name="obj"></param>
        private void ObjectTagTagDeleteCommandExecute(object obj)
        {
            if(obj==null)
            {
                return;
            }
            CustomTagForManageModel viewModel = obj as CustomTagForManageModel;
            var result = TORTAVIOMessageBox.ConfirmMessage(TORTAVIOMessageBox.GetCurrentWindow(), "确认", "删除“" + viewModel.Title + "”标签，无法恢复，请谨慎操作！！", "确认", "取消", null, EnLayoutDirectionTypes.LeftToRight);
            if (result == true)
            {
                // Mirrors the other deletes: the row leaves ObjectItemSource but is only sent for
                // deletion on confirm.
                ObjectItemSource.Remove(viewModel);
                deleteTagModels.Add(viewModel);
            }

        }

        /// <summary>
        /// 修改后的集合
        /// </summary>
        private List<CustomTagForManageModel> deleteTagModels = new List<CustomTagForManageModel>();
        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            // Validation runs before saving; any failure shows a message, clears busy and aborts
            // without saving.
            List<CustomModifyTagModel> models = new List<CustomModifyTagModel>();
            // The delete batch maps every queued tag, so deletions made on any tab or page go out
            // in one request.
            CustomModifyTagModel delehModifyTagModel = new CustomModifyTagModel
            {
                operationEnum = ModifyTagOperationEnum.删除,
                Tags = deleteTagModels.MapToList<CustomTagModel>()
            };
            // The edit batch takes changed tags from the whole cache, not only the visible page,
            // so edits on pages the user has left are still saved.
            CustomModifyTagModel updateModifyTagModel = new CustomModifyTagModel
            {
                operationEnum = ModifyTagOperationEnum.编辑,
                Tags = allTagModels.Where(t => t.IsChange).MapToList<CustomTagModel>()
            };

            //界面忙
            IsBusy = true;

            try
            {
                //界面修改
                // Object tags, image URLs, remarks and NetspecGzmc share one title group, as in CustomTagCache.
                var objectTypes = new[] { EnumOnDataTitleType.ImageUrl, EnumOnDataTitleType.Remark, EnumOnDataTitleType.NetspecGzmc }.Select(e => ((int)e).ToString()).ToList();
                // Example of the grouping key: a Remark tag and an ObjectTag tag both titled "A"
                // both get the ObjectTag type key and the same title, so their group has two
                // members and saving stops with a duplicate message. Titles are compared by exact
                // string equality.
                var updtmps = allTagModels.Where(t => !deleteTagModels.Any(d => d.Id == t.Id)).GroupBy(t => new { TitleType = objectTypes.Contains(t.TitleType) ? ((int)EnumOnDataTitleType.ObjectTag).ToString() : t.TitleType, t.Title });
                // Title duplicates are checked only among cached tags, within each title group,
                // excluding tags queued for deletion.
                foreach (var item in updtmps)
                {
                    // Any group with more than one member means two kept tags share a title within
                    // one title group; the first such group is reported and nothing is saved.
                    if (item.Count() > 1)
                    {
                        ToolDialog.ShowInfo(item.Key.Title + "名称重复！");
                        IsBusy = false;
                        return;
                    }
                }
                // Only changed tags get the empty-name check and the server-side duplicate check
                // below; unchanged cached tags are not checked here.
                var tmps = allTagModels.Where(t => t.IsChange ).ToList();
                foreach (var item in tmps)
                {
                    // Tags being deleted skip the empty-name and server duplicate checks.
                    if (!deleteTagModels.Any(t => t.Id == item.Id))
                    {
                        //未填写验证
                        if (string.IsNullOrWhiteSpace(item.Title))
                        {
                            ToolDialog.ShowInfo("请输入标签名称！");
                            IsBusy = false;
                            return;
                        }
                        //重复背景交互
                        if (CustomTagClient.Instance.IsTitleIllegal(item.SameTypeAndTitleIds, item.Title,item.TitleType))
                        {
                            ToolDialog.ShowInfo((item.Title) + "名称重复！");
                            IsBusy = false;
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A MiverioException is shown to the user through ShowLocalError, while any other
                // exception is only logged; either way busy is cleared and nothing is saved.
                if (ex is MiverioException)
                {
                    ex.ShowLocalError("");
                }
                else
                {
                    ex.CatchAndLog();
                }
                IsBusy = false;
                return;
            }


            // The delete batch is added before the edit batch, and both are sent even when their
            // tag lists are empty.
            models.Add(delehModifyTagModel);
            models.Add(updateModifyTagModel);

            // Saving runs off the UI thread; the window closes only after SaveTags succeeds, and
            // busy is cleared in every path.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // If SaveTags throws, the close below is skipped and the window stays open
                    // with its edits and queued deletions still held, so confirm can be tried
                    // again.
                    CustomTagClient.Instance.SaveTags(models);
                    IsBusy = false;
                    //关闭
                    Windowbase.Close();
                }
                catch (Exception ex)
                {
                    // Same error split as during validation; the finally block then clears busy.
                    if (ex is MiverioException)
                    {
                        ex.ShowLocalError("");
                    }
                    else
                    {
                        ex.CatchAndLog();
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            });

        }

        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without saving; queued deletions and edits are not sent.
            Windowbase.Close();
        }


        /// <summary>
        /// 刷新分页项方法
        /// </summary>
        /// <param name="currentPage"></param>
        private void FlushPageData(int currentPage)
        {
            // Example with 9 buttons and 20 pages: page 3 shows 1-7 … 20; page 17 shows 1 … 14-20;
            // page 10 shows 1 … 10-14 … 20.
            var totalPage = TotalCount;
            // Width of the left block of numbered buttons, 7 when the count is 9, leaving room for
            // one ellipsis and the last page.
            var pageButtonMidLoop = PageButtonCount - 2;
            // First page of the right-hand block; with 20 pages and 9 buttons it is 14.
            var pageButtonRightLoop = totalPage - (PageButtonCount - 2) + 1;
            PageInfoModelList = new ObservableCollection<PageInfoModel>();
            // When every page fits, one button per page is shown with no ellipsis; 6 pages give
            // buttons 1 to 6, and 0 pages give an empty pager.
            if (totalPage <= PageButtonCount)
            {
                for (int i = 1; i <= totalPage; i++)
                {
                    PageInfoModelList.Add(
                        new PageInfoModel
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                }
            }
            else
            {
                // With N buttons, each layout below yields exactly N entries: N-2 numbers plus an
                // ellipsis and the last page; or the first page and an ellipsis plus N-2 numbers;
                // or the first page, two ellipses, the last page and N-4 numbers.
                if (currentPage <= pageButtonMidLoop)
                {
                    for (int i = 1; i <= pageButtonMidLoop; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage
                        });
                    }
                    // Type 2 marks a forward ellipsis; with 9 buttons it jumps to page 8, just
                    // past the left block.
                    PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = pageButtonMidLoop + 1, Type = 2 });
                    PageInfoModelList.Add(new PageInfoModel { Content = totalPage.ToString() });
                }
                else if (currentPage >= pageButtonRightLoop)
                {
                    PageInfoModelList.Add(new PageInfoModel { Content = "1" });
                    // Type 1 marks a backward ellipsis; with 20 pages and 9 buttons it jumps to
                    // page 13, just before the right block.
                    PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = pageButtonRightLoop - 1, Type = 1, });
                    for (int i = pageButtonRightLoop; i <= totalPage; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                    }
                }
                else
                {
                    // This layout is reached only when currentPage is above N-2 and below the
                    // right block, so endLoop stays at least three below the last page and the
                    // left ellipsis target is at least 3.
                    var startLoop = currentPage;
                    // Middle block spans PageButtonCount - 4 pages starting at the current page; 5
                    // pages when the count is 9.
                    var endLoop = currentPage + (PageButtonCount - 4) - 1;
                    PageInfoModelList.Add(new PageInfoModel { Content = "1" });
                    // The left ellipsis jumps back by the middle block width.
                    PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = startLoop - (PageButtonCount - 4), Type = 1 });
                    for (int i = startLoop; i <= endLoop; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                    }
                    // The right ellipsis jumps to the page after the middle block, for example 15
                    // when page 10 is shown with 9 buttons.
                    PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = endLoop + 1, Type = 2 });
                    PageInfoModelList.Add(new PageInfoModel { Content = totalPage.ToString() });
                }
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }
        /// <summary>
        /// 记录行删除
        /// </summary>
        public DelegateCommand RecordRowsTagDeleteCommand { get; private set; }
        /// <summary>
        /// 对象删除
        /// </summary>
        public DelegateCommand ObjectTagTagDeleteCommand { get; private set; }
        /// <summary>
        /// 档案删除
        /// </summary>
        public DelegateCommand ArchiveTagTagDeleteCommand { get; private set; }
         
        /// <summary>
        /// 改变页码
        /// </summary>
        public DelegateCommand ChangePageCommand { get; set; }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, so callers must pass a type entry;
        /// assigning Type here is what triggers the first page load.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param == null)
            {return;}

            if (param["type"] != null)
            {
                Type = param["type"].ToString();
            }
        }
    }
}
