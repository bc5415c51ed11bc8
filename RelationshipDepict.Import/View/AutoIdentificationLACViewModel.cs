/*
 * Guesses whether the LAC and CID columns of an import hold hexadecimal values, so the label shown
 * beside a number-type choice can reflect that. Setting NumericType to Decimal triggers
 * AutoIdentification. It finds the LAC and CID header maps in the owning import view model's
 * template, joins the two cells of each of the first 100 rows, and switches AutoText and IsHex to
 * the hexadecimal case as soon as a row contains a letter A to F.
 */
using System;
using System.Data;
using System.Linq;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    [Serializable]
    public class AutoIdentificationLACViewModel : ViewModelBase
    {
        string autoText;

        public string AutoText
        {
            get { return autoText; }
            set
            {
                autoText = value;
                OnPropertyChanged(() => this.AutoText);
            }
        }

        /// <summary>
        ///值是16进制，帮助用户选择是否把10进制转换16
        /// </summary>
        public bool IsHex { get; private set; }

        ImportFileViewModel fvm;
        /// <summary>
        /// 默认都是显示
        /// </summary>
        public bool IsVisibie { get; set; } = true;

        /// <summary>
        /// The import view model must be non-null, because AutoIdentification reads its Template
        /// and DataTable without checking it.
        /// </summary>
        public AutoIdentificationLACViewModel(ImportFileViewModel fvm)
        {
            this.fvm = fvm;

        }

        /// <summary>
        /// 实现自动识别
        /// </summary>
        public void AutoIdentification(DataTable dt = null)
        {
            this.AutoText = string.Empty;
            this.IsHex = false;
            // With any other NumericType, AutoText stays empty and IsHex stays false.
            if (NumericType == NumericType.Decimal)
            {
                if (fvm.Template != null)
                {
                    TableHeaderMap lac = fvm.Template.Maps.FirstOrDefault(T => T.Header.key == "LAC");
                    TableHeaderMap cid = fvm.Template.Maps.FirstOrDefault(T => T.Header.key == "CID");
                    // Proceeds when either column is mapped; when neither is, AutoText stays
                    // empty.
                    if ((lac == null?"":lac.MapCellName) + (cid == null ? "" : cid.MapCellName) != "")
                    {
                        this.AutoText = "(十进制)";
                        if (dt == null)
                        {
                            dt = fvm.DataTable;
                        }
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Only the first 100 rows, indexes 0 to 99, are sampled.
                            if (i == 100)
                            {
                                break;
                            }

                            DataRow row = dt.Rows[i];
                            String str = String.Empty;
                            // A null or unknown column name gives an IndexOf result of -1, so that
                            // part is skipped.
                            int index = dt.Columns.IndexOf(lac?.MapCellName);
                            if (index > -1)
                            {
                                str += row[index];
                            }
                            int cidIndex = dt.Columns.IndexOf(cid?.MapCellName);
                            if (cidIndex > -1)
                            {
                                str += (row[cidIndex]);
                            }

                            // Splitting on the hex letters gives more than one piece only if a row
                            // contains one of them. For example, "4E21" splits into two pieces and
                            // marks the data as hex, while "20001" stays one piece.
                            if (str.Split(new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd', 'e', 'f' }).Length > 1)
                            {
                                this.AutoText = "(十六进制)";
                                this.IsHex = true;
                                // Returns on the first match, so later rows are not checked.
                                return;
                            }
                        }
                    }
                }
            }
        }
        private NumericType _numericType;
        /// <summary>
        /// 数据类型
        /// </summary>
        public NumericType NumericType
        {
            get { return _numericType; }
            set
            {
                _numericType = value;
                OnPropertyChanged("NumericType");
                // Setting Decimal reruns identification against fvm.DataTable each time, even when
                // the type was already Decimal.
                if (value == NumericType.Decimal)
                {
                    AutoIdentification();
                }
            }
        }

        public override string ToString()
        {
            // Returns the visibility flag as "True" or "False" rather than any of the text fields.
            return IsVisibie.ToString();
        }

    }
}
