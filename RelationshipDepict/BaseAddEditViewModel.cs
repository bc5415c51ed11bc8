/*
 * Base for add and edit dialogs that work on one BaseManageModel record. The constructor fixes a
 * maximizable 650 by 500 window and binds Cancel to closing it and Confirm to the subclass's
 * ConfirmExecute. InitParm takes an optional "title" entry as the window name. It creates an empty
 * TModel only when no PageModel is set yet, so a record assigned before InitParm is kept for
 * editing.
 */
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict
{
    public abstract class BaseAddEditViewModel<TModel> : TViewModelBase where TModel : BaseManageModel
    {
        public Action<bool> ConfirmComplated;

        private TModel _PageModel;

        protected abstract void LoadData();

        protected abstract void ConfirmExecute(object obj);

        protected abstract void SaveBaseInfoComplated(IAsyncResult ar, ProxyAsync<string>.AsyncTask fun);

        public BaseAddEditViewModel()
        {
            Width = 650;
            Height = 500;
            CanMaxBox = true;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        /// <summary>
        /// 是否编辑状态
        /// </summary>
        public bool IsEditMode { get; set; }

        public TModel PageModel
        {
            get { return _PageModel; }
            set
            {
                _PageModel = value;
                OnPropertyChanged(() => PageModel);
            }
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null && param.ContainsKey("title") && param["title"] != null)
            {
                Name = param["title"].ToString();
            }
            if (PageModel == null)
            {
                // Activator needs TModel to have a public parameterless constructor; without one
                // this throws at run time.
                PageModel = Activator.CreateInstance<TModel>();
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }

        protected virtual void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
    }
}
