/*
 * Holds the bindable state for a bank-flow mapping extension: a header, rule and operate value for
 * an Out side and an In side, a flag for all target accounts, and the lists they are picked from.
 * Every setter stores its value and raises a change notification under the property's own name,
 * with no equality check, so bound views refresh even when the same value is assigned again. The
 * constructor fills the operator choices from the OperatorTypes names and starts the header list
 * empty.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using Miverio.IA.Client.Windows;
using System.Windows.Controls;
using System;

namespace RelationshipDepict.Import.View
{
    public class BankFlowMapExtendViewModel : ViewModelBase
    {
        #region 参数声明

        /// <summary>
        /// A plain List raises no notification when items are added, so bound views see new headers
        /// only when a whole list is assigned through MapTableheaders.
        /// </summary>
        private List<string> mapTableheaders;
        /// <summary>
        /// Being an ObservableCollection, each Add in the constructor notifies bound views.
        /// </summary>
        private ObservableCollection<string> operators;

        /// <summary>
        /// The Out fields mirror the In fields below: one header, rule and operate value per side,
        /// each null until set.
        /// </summary>
        private string outHeader;
        private string outRule;
        private string outOperate;

        private string inHeader;
        private string inRule;
        private string inOperate;

        private bool isAllTargetAccount;

        #endregion

        #region 属性

        public string InHeader
        {
            get { return inHeader; }
            set
            {
                inHeader = value;
                this.OnPropertyChanged("InHeader");
            }
        }
        public string InRule
        {
            get { return inRule; }
            set
            {
                inRule = value;
                this.OnPropertyChanged("InRule");
            }
        }
        public string InOperate
        {
            get { return inOperate; }
            set
            {
                inOperate = value;
                this.OnPropertyChanged("InOperate");
            }
        }

        public string OutHeader
        {
            get { return outHeader; }
            set
            {
                outHeader = value;
                this.OnPropertyChanged("OutHeader");
            }
        }
        public string OutRule
        {
            get { return outRule; }
            set
            {
                outRule = value;
                this.OnPropertyChanged("OutRule");
            }
        }
        public string OutOperate
        {
            get { return outOperate; }
            set
            {
                outOperate = value;
                this.OnPropertyChanged("OutOperate");
            }
        }


        public List<string> MapTableheaders
        {
            get { return mapTableheaders; }
            set
            {
                mapTableheaders = value;
                this.OnPropertyChanged("MapTableheaders");
            }
        }
        public ObservableCollection<string> Operators
        {
            get { return operators; }
            set
            {
                operators = value;
                this.OnPropertyChanged("Operators");
            }
        }
        public bool IsAllTargetAccount
        {
            get => isAllTargetAccount; set
            {
                isAllTargetAccount = value;
                this.OnPropertyChanged("IsAllTargetAccount");
            }
        }
        #endregion
        #region 构造
        public BankFlowMapExtendViewModel()
        {
            this.Operators = new ObservableCollection<string>();
            MapTableheaders = new List<string>();
            // Enum.GetNames gives member names ordered by underlying value, so Operators holds
            // strings and a selection bound to it yields a name rather than an OperatorTypes
            // value.
            foreach (string type in Enum.GetNames(typeof(OperatorTypes)))
            {
                Operators.Add(type);
            }
        }
        #endregion

    }
}
