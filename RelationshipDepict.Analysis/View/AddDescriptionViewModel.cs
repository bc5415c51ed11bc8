/*
 * View model for the description dialog. It holds the editable text, a live character count shown
 * against a total that starts at 200, and a hint text, and it closes the window on cancel.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(AddDescriptionView), null, false)]
    public class AddDescriptionViewModel : RsWindowBase
    {
        private string _HintText = "请输入研判内容";
        public DelegateCommand ComfirmCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public string HintText
        {
            get { return _HintText; }
            set
            {
                _HintText = value;
                OnPropertyChanged(nameof(HintText));
            }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                // Because the count is kept in the setter, every assignment, including the one in
                // InitParm, updates CurrentCharCount; null counts as 0, and "abc" gives 3.
                CurrentCharCount = _Description == null ? 0 : _Description.Length;
                OnPropertyChanged(nameof(Description));
            }
        }

        private int _CurrentCharCount;
        public int CurrentCharCount
        {
            get { return _CurrentCharCount; }
            set
            {
                _CurrentCharCount = value;
                OnPropertyChanged(nameof(CurrentCharCount));
            }
        }

        private int _TotalCharCount = 200;
        public int TotalCharCount
        {
            get { return _TotalCharCount; }
            set
            {
                _TotalCharCount = value;
                OnPropertyChanged(nameof(TotalCharCount));
            }
        }

        public AddDescriptionViewModel() 
        { 
            CancelCommand = new DelegateCommand(CancelCommandExecuted);
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                // The "data" entry is read with the indexer, so the dictionary must contain that
                // key. A non-null value becomes text through concatenation with an empty string.
                if (param["data"] != null)
                {
                    Description = param["data"]+"";
                }
            }
        }

        private void CancelCommandExecuted(object obj)
        {
            // If Windowbase is null, cancelling does nothing.
            Windowbase?.Close();
        }

    }
}
