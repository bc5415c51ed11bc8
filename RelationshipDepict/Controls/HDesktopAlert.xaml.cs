/*
 * A Telerik desktop alert that pages through a list of items one at a time and exposes its paging
 * state as dependency properties that XAML can bind to. When the alert loads, it shows the first
 * entry of ShowDates and sets the 1-based CurrentIndex, the CountIndex total and the previous/next
 * enable flags. The previous and next handlers move CurrentShowData by one position and recompute
 * the index. ButtonEnableControl then refreshes both flags. Button_Click only invokes the
 * HDesktopAlertClosed callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Controls
{
    /// <summary>
    /// HDesktopAlert.xaml 的交互逻辑
    /// </summary>
    public partial class HDesktopAlert : RadDesktopAlert
    {
        public HDesktopAlert()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set this before Loaded, because RadDesktopAlert_Loaded reads it once and nothing
        /// recomputes the paging state if it changes later.
        /// </summary>
        public List<HDesktopAlertShowDataModel> ShowDates
        {
            get { return (List<HDesktopAlertShowDataModel>)GetValue(ShowDateProperty); }
            set { SetValue(ShowDateProperty, value); }
        }
        public static readonly DependencyProperty ShowDateProperty =
            DependencyProperty.Register("ShowDates", typeof(List<HDesktopAlertShowDataModel>), typeof(HDesktopAlert));

        public HDesktopAlertShowDataModel CurrentShowData
        {
            get { return (HDesktopAlertShowDataModel)GetValue(CurrentShowDataProperty); }
            private set { SetValue(CurrentShowDataProperty, value); }
        }
        public static readonly DependencyProperty CurrentShowDataProperty =
            DependencyProperty.Register("CurrentShowData", typeof(HDesktopAlertShowDataModel), typeof(HDesktopAlert));

        /// <summary>
        /// 1-based position of CurrentShowData, so the third item gives 3. It stays 0 until Loaded
        /// finds a non-empty list.
        /// </summary>
        public int CurrentIndex
        {
            get { return (int)GetValue(CurrentIndexProperty); }
            private set { SetValue(CurrentIndexProperty, value); }
        }
        public static readonly DependencyProperty CurrentIndexProperty =
            DependencyProperty.Register("CurrentIndex", typeof(int), typeof(HDesktopAlert), new PropertyMetadata(0));

        /// <summary>
        /// Item count captured at load. Next_Button_Click and ButtonEnableControl compare
        /// CurrentIndex against it.
        /// </summary>
        public int CountIndex
        {
            get { return (int)GetValue(CountIndexProperty); }
            private set { SetValue(CountIndexProperty, value); }
        }
        public static readonly DependencyProperty CountIndexProperty =
            DependencyProperty.Register("CountIndex", typeof(int), typeof(HDesktopAlert), new PropertyMetadata(0));

        public bool LastItemEnable
        {
            get { return (bool)GetValue(LastItemEnableProperty); }
            private set { SetValue(LastItemEnableProperty, value); }
        }
        public static readonly DependencyProperty LastItemEnableProperty =
            DependencyProperty.Register("LastItemEnable", typeof(bool), typeof(HDesktopAlert), new PropertyMetadata(false));

        public bool NextItemEnable
        {
            get { return (bool)GetValue(NextItemEnableProperty); }
            private set { SetValue(NextItemEnableProperty, value); }
        }
        public static readonly DependencyProperty NextItemEnableProperty =
            DependencyProperty.Register("NextItemEnable", typeof(bool), typeof(HDesktopAlert), new PropertyMetadata(false));

        /// <summary>
        /// Public field callback taking no arguments. When it is null, the click does nothing.
        /// </summary>
        public Action HDesktopAlertClosed;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HDesktopAlertClosed?.Invoke();
        }



        private void RadDesktopAlert_Loaded(object sender, RoutedEventArgs e)
        {
            // For a null or empty list nothing is set, so both indexes stay 0 and both enable
            // flags stay false.
            if (ShowDates != null && ShowDates.Count > 0)
            {
                CurrentShowData = ShowDates.First();
                // IndexOf returns the first equal element, so this yields 1 for the first item.
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
                CountIndex = ShowDates.Count;
                ButtonEnableControl();
            }
        }

        /// <summary>
        /// 上一条
        /// 默认CurrentIndex等于1
        /// </summary>
        private void Last_Button_Click(object sender, RoutedEventArgs e)
        {
            // The guard keeps newIndex - 1 at 0 or above: CurrentIndex 2 is list position 1, which
            // steps to position 0.
            if (CurrentIndex > 1)
            {
                // The position is looked up from the item, not taken from CurrentIndex. If the
                // list holds equal items, IndexOf resolves to the earliest one.
                int newIndex = ShowDates.IndexOf(CurrentShowData);
                CurrentShowData = ShowDates[newIndex - 1];
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
            }

            ButtonEnableControl();

            // Marks the click as handled so the routed event stops bubbling up the element tree.
            e.Handled = true;
        }
        /// <summary>
        /// 下一条
        /// </summary>
        private void Next_Button_Click(object sender, RoutedEventArgs e)
        {
            // With CountIndex 3 and CurrentIndex 2, position 1 steps to 2. At CurrentIndex 3
            // nothing moves, and only the flags are refreshed.
            if (CurrentIndex < CountIndex)
            {
                int newIndex = ShowDates.IndexOf(CurrentShowData);
                CurrentShowData = ShowDates[newIndex + 1];
                CurrentIndex = ShowDates.IndexOf(CurrentShowData) + 1;
            }
            ButtonEnableControl();

            e.Handled = true;
        }

        /// <summary>
        /// 上一条、下一条按钮的可用状态控制
        /// </summary>
        private void ButtonEnableControl()
        {
            // Both flags are reset on every call. Previous is on only past the first item, and
            // next turns off once CurrentIndex reaches CountIndex. With one item both are false.
            LastItemEnable = false;
            NextItemEnable = true;
            if (CurrentIndex > 1)
            {
                LastItemEnable = true;
            }
            if (CurrentIndex >= CountIndex)
            {
                NextItemEnable = false;
            }
        }

        /// <summary>
        /// Swallows mouse-up inside the panel so it does not bubble on to the alert and its
        /// ancestors.
        /// </summary>
        private void DockPanel_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
