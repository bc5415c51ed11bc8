/*
 * Code-behind for a person-archive form. It checks radio buttons when they take focus and hooks a
 * mouse handler onto the editable text box of a combo box once. Alongside it, a multi-value
 * converter yields true only while an object is being created and still has no name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    public partial class AddPersonArchivesView : UserControl
    {
        bool flag = false;
        private TextBox textbox;

        public AddPersonArchivesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks whichever radio button receives focus, so tabbing onto an option also selects it.
        /// </summary>
        private void RadioButton_GotFocus(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton == null)
                return;
            radioButton.IsChecked = true;
        }

        private void PART_EditableTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The cached textbox guards this block: only the first editable text box to get focus
            // is hooked, and later focus events add no duplicate mouse handlers.
            if (textbox == null)
            {
                textbox = sender as TextBox;

                if (flag == false)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
                textbox.PreviewMouseLeftButtonDown += textbox_PreviewMouseLeftButtonDown;
            }

        }

        void textbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (flag == false)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
        }

        private void PART_DropDownToggle_Checked(object sender, RoutedEventArgs e)
        {
            if (flag == false)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

    }

    public class ObjectStateBoolMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = false;
            try
            {
                // The unboxing throws if the first bound value is not a bool, and indexing throws
                // if fewer than two values arrive. The catch turns either case into false.
                var isCreating = (bool)values[0];
                var objectName = values[1] as string;

                // Returns true only for a creating state with no name: (true, "") gives true,
                // while (true, "A") and (false, "") give false. A non-string second value becomes
                // null and counts as empty.
                if (isCreating && string.IsNullOrEmpty(objectName))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
