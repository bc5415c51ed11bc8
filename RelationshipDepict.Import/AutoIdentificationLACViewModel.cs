/*
 * Detects whether the mapped LAC and CID columns of imported data hold hexadecimal values. Setting
 * NumericType to AUTO triggers AutoIdentification. It finds the template maps whose header key is
 * "LAC" or "CID" and scans rows of the given table, or of the import view model's table. It then
 * sets AutoText to a decimal or hexadecimal label and sets IsHex. Only AutoText raises a change
 * notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RelationshipDepict.Dto;
using RelationshipDepict.Import.View;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Miverio.IA.Client.Navigation;
using System.Linq;
using System.Data;

namespace RelationshipDepict.Import
{
    [Serializable]
    public class AutoIdentificationLACViewModel : HViewModelBase
    {
        private string autoText;
        public string AutoText
        {
            get
            {
                return this.autoText;
            }
            set
            {
                this.autoText = value;
                this.OnPropertyChanged(() => this.AutoText);
            }
        }

        private ImportFileViewModel fvm;


        public bool IsHex { get; private set; }
        /// <summary>
        /// Only read by ToString in this class.
        /// </summary>
        public bool IsVisibie { get; set; } = true;

        public AutoIdentificationLACViewModel(ImportFileViewModel fvm)
        {
            this.fvm = fvm;
        }

        public void AutoIdentification(DataTable dt = null)
        {

            // Resetting first means a non-AUTO type, a missing template or unmapped columns leave
            // an empty label and IsHex false.
            AutoText = string.Empty;
            IsHex = false;
            if (NumericType == NumericType.AUTO && fvm.Template != null)
            {
                var lac = fvm.Template.Maps.FirstOrDefault(T => T.Header.key == "LAC");
                var cid = fvm.Template.Maps.FirstOrDefault(T => T.Header.key == "CID");
                // The joined cell names are non-empty when at least one of LAC or CID is mapped.
                if ((lac == null ? "" : lac.MapCellName) + (cid == null ? "" : cid.MapCellName) != "")
                {
                    //默认十进制的前提下，判断存取是否符合十六进制
                    AutoText = "(十进制)";

                    if (dt == null)
                    {
                        dt = fvm.DataTable;
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Only the first 100 rows are inspected, so a hex value first appearing at
                        // row index 100 or later is not detected.
                        if (i == 100)
                        {
                            break;
                        }
                        var row = dt.Rows[i];
                        string cellvalue = string.Empty;
                        // A column that is not mapped or is absent from the table yields index -1
                        // and is skipped.
                        int index = dt.Columns.IndexOf(lac?.MapCellName);
                        if (index > -1)
                        {
                            cellvalue += row[index];
                        }
                        int index2 = dt.Columns.IndexOf(cid?.MapCellName);
                        if (index2 > -1)
                        {
                            // Both cells are concatenated, so a hex letter in either column marks
                            // the whole data as hexadecimal.
                            cellvalue += row[index2];
                        }

                        // Splitting on the hex letters gives more than one piece only if a letter
                        // occurs. For example, "1A2" gives ["1","2"] and counts as hex, while
                        // "123" gives one piece.
                        if (cellvalue.Split(new char[] { 'A', 'B', 'C', 'D', 'E', 'F',
                            'a', 'b', 'c', 'd', 'e', 'f' }).Length > 1)
                        {
                            AutoText = "(十六进制)";
                            IsHex = true;
                            // Stops at the first hex row, so the decimal label set earlier stays
                            // only when no sampled row matched.
                            return;
                        }


                    }


                }
            }

        }
        private NumericType _numericType;


        public NumericType NumericType
        {
            get
            {
                return _numericType;
            }
            set
            {
                _numericType = value;
                OnPropertyChanged(nameof(NumericType));
                // Detection reruns on every assignment of AUTO, even if the value was already
                // AUTO.
                if (value == NumericType.AUTO)
                {
                    AutoIdentification();
                }
            }
        }
        public override string ToString()
        {
            return IsVisibie.ToString();
        }


    }
}
