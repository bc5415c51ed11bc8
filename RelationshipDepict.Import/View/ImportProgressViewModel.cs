/*
 * Holds the bound state of the import progress window: a message, the current file index and
 * total, a percentage, flags for the importing, post-import handling and completed phases, and
 * duplicate rows found within one bill. It builds no commands itself; CancelCommand and
 * ViewSameBillRepeateCommand have public setters and stay null until the opener assigns them.
 * Setting it completed also clears the busy state and replaces the message.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 导入进度窗口：ImportViewModel 在导入过程中更新进度、状态，并给出取消和查看重复交易的命令
    /// </summary>
    [RegisterViewModelUrl(typeof(ImportProgressView))]
    public class ImportProgressViewModel : TViewModelBase
    {
        private string message;
        private int index;
        private int totalCount;
        /// <summary>
        /// Nothing here clamps it or derives it from Index and TotalCount; the caller computes and
        /// assigns it.
        /// </summary>
        private double progressValue;
        private bool isImporting;
        private bool isHandling;
        private bool isCompleted;
        /// <summary>
        /// Set independently of SameBillRepeatList, so it can be true while the list is null or
        /// empty.
        /// </summary>
        private bool isShowSameBill;
        private List<ImportBase> sameBillRepeatList;

        public ImportProgressViewModel()
        {
            Height = 260;
            Width = 480;
        }

        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 查看同一流水中的重复交易
        /// </summary>
        public DelegateCommand ViewSameBillRepeateCommand { get; set; }

        public string Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 当前导入到第几个文件
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; OnPropertyChanged("Index"); }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; OnPropertyChanged("TotalCount"); }
        }

        /// <summary>
        /// 进度百分比 0-100
        /// </summary>
        public double ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; OnPropertyChanged("ProgressValue"); }
        }

        public bool IsImporting
        {
            get { return isImporting; }
            set { isImporting = value; OnPropertyChanged("IsImporting"); }
        }

        /// <summary>
        /// 导入后的清洗处理中
        /// </summary>
        public bool IsHandling
        {
            get { return isHandling; }
            set { isHandling = value; OnPropertyChanged("IsHandling"); }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
            set
            {
                isCompleted = value;
                // Only true has side effects: IsBusy is cleared and Message is overwritten with
                // the completion text, losing any earlier message; false leaves both as they were.
                if (value)
                {
                    IsBusy = false;
                    Message = "导入完成";
                }
                // Raised after Message's own notification, so a handler reacting to completion
                // already sees the final message.
                OnPropertyChanged("IsCompleted");
            }
        }

        public bool IsShowSameBill
        {
            get { return isShowSameBill; }
            set { isShowSameBill = value; OnPropertyChanged("IsShowSameBill"); }
        }

        public List<ImportBase> SameBillRepeatList
        {
            get { return sameBillRepeatList; }
            set { sameBillRepeatList = value; OnPropertyChanged("SameBillRepeatList"); }
        }
    }
}
