/*
 * Shows one tag as a checkable button whose look comes from dependency properties bound in its
 * XAML. Assigning TagSource copies the title, tooltip, colours and enabled and checked states from
 * the tag model into those properties. Changing TagIsChecked writes the new state back to an
 * ECustomTagModel source and runs CheckedCommand with that source. Because TagSourceChanged sets
 * TagIsChecked, assigning a new source can itself run CheckedCommand when the checked state
 * differs and the command is already set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// TagButton.xaml 的交互逻辑
    /// </summary>
    public partial class TagButton : UserControl
    {
        public TagButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Run with TagSource as its parameter whenever the checked state changes on a button whose
        /// source is an ECustomTagModel. With no command set, check changes are not written back to
        /// the source either.
        /// </summary>
        public static readonly DependencyProperty CheckedCommandProperty = DependencyProperty.Register("CheckedCommand", typeof(ICommand), typeof(TagButton), new PropertyMetadata(null));
        public ICommand CheckedCommand
        {
            get
            {
                return (ICommand)GetValue(CheckedCommandProperty);
            }
            set
            {
                SetValue(CheckedCommandProperty, value);
            }
        }

        //tagText
        public static readonly DependencyProperty TagTitleProperty = DependencyProperty.Register("TagTitle", typeof(string), typeof(TagButton), new PropertyMetadata(""));
        /// <summary>
        /// Shows "..." for a tag with an empty Id, and the tag title otherwise.
        /// </summary>
        public string TagTitle
        {
            get
            {
                return (string)GetValue(TagTitleProperty);
            }
            set
            {
                SetValue(TagTitleProperty, value);
            }
        }

        /// <summary>
        /// TagSourceChanged always sets this to the full tag title, even when TagTitle shows "...".
        /// </summary>
        public static readonly DependencyProperty TagToolTipProperty = DependencyProperty.Register("TagToolTip", typeof(string), typeof(TagButton), new PropertyMetadata(""));
        public string TagToolTip
        {
            get
            {
                return (string)GetValue(TagToolTipProperty);
            }
            set
            {
                SetValue(TagToolTipProperty, value);
            }
        }

        //tagButtonBackground
        public static readonly DependencyProperty TagBackgroundProperty = DependencyProperty.Register("TagBackground", typeof(string), typeof(TagButton), new PropertyMetadata(null));
        /// <summary>
        /// A colour string. A null tag Color falls back to CustomTagCommon.BackgroundColor, while
        /// an empty string is kept as it is.
        /// </summary>
        public string TagBackground
        {
            get
            {
                return (string)GetValue(TagBackgroundProperty);
            }
            set
            {
                SetValue(TagBackgroundProperty, value);
            }
        }

        //tagButtonForeGround
        public static readonly DependencyProperty TagForgroundProperty = DependencyProperty.Register("TagForground", typeof(string), typeof(TagButton), new PropertyMetadata(null));
        public string TagForground
        {
            get
            {
                return (string)GetValue(TagForgroundProperty);
            }
            set
            {
                SetValue(TagForgroundProperty, value);
            }
        }

        //tagButtonIsEnabled
        public static readonly DependencyProperty TagIsEnabledProperty = DependencyProperty.Register("TagIsEnabled", typeof(bool), typeof(TagButton), new PropertyMetadata(false));
        public bool TagIsEnabled
        {
            get
            {
                return (bool)GetValue(TagIsEnabledProperty);
            }
            set
            {
                SetValue(TagIsEnabledProperty, value);
            }
        }

        //tagButtonIsChecked
        public static readonly DependencyProperty TagIsCheckedProperty = DependencyProperty.Register("TagIsChecked", typeof(bool), typeof(TagButton), new PropertyMetadata(false, IsCheckedChanged));
        public bool TagIsChecked
        {
            get
            {
                return (bool)GetValue(TagIsCheckedProperty);
            }
            set
            {
                SetValue(TagIsCheckedProperty, value);
            }
        }

        //tagButtonIsCheckedShow
        public static readonly DependencyProperty TagIsCheckedShowProperty = DependencyProperty.Register("TagIsCheckedShow", typeof(bool), typeof(TagButton), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to true, and nothing in this class reads or changes it.
        /// </summary>
        public bool TagIsCheckedShow
        {
            get
            {
                return (bool)GetValue(TagIsCheckedShowProperty);
            }
            set
            {
                SetValue(TagIsCheckedShowProperty, value);
            }
        }

        /// <summary>
        /// Accepts any object, but only ECustomTagModel and CustomTagModel change the other
        /// properties. Null or any other type leaves them as they were.
        /// </summary>
        public static readonly DependencyProperty TagSourceProperty = DependencyProperty.Register("TagSource", typeof(object), typeof(TagButton), new PropertyMetadata(null, TagSourceChanged));
        public object TagSource
        {
            get
            {
                return GetValue(TagSourceProperty);
            }
            set
            {
                SetValue(TagSourceProperty, value);
            }
        }

        /// <summary>
        /// Writes the new checked state into the ECustomTagModel source before executing the
        /// command, so the command reads the updated IsChecked from its parameter. A CustomTagModel
        /// or null source skips both steps.
        /// </summary>
        private static void IsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                var tagButton = d as TagButton;
                if (tagButton != null && tagButton.CheckedCommand != null)
                {
                    var eCustomTag = tagButton.TagSource as ECustomTagModel;
                    if (eCustomTag != null && eCustomTag != null)
                    {
                        eCustomTag.IsChecked = tagButton.TagIsChecked;
                        tagButton.CheckedCommand.Execute(tagButton.TagSource);
                    }
                }
            }
        }

        /// <summary>
        /// ECustomTagModel is tried first and returns early, keeping its own IsEnabled and
        /// IsChecked values.
        /// </summary>
        private static void TagSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var tag = e.NewValue as ECustomTagModel;
                if (tag != null)
                {
                    var tagButton = d as TagButton;
                    tagButton.TagBackground = tag.Color == null ? CustomTagCommon.BackgroundColor : tag.Color;
                    tagButton.TagForground = tag.Foreground == null ? CustomTagCommon.ForegroundColor : tag.Foreground;
                    tagButton.TagIsEnabled = tag.IsEnabled;
                    tagButton.TagIsChecked = tag.IsChecked;
                    // An empty Id gives a button showing "..." with the title only in the tooltip.
                    if (string.IsNullOrEmpty(tag.Id))
                    {
                        tagButton.TagTitle = "...";
                        tagButton.TagToolTip = tag.Title;
                    }
                    else
                    {
                        tagButton.TagTitle = tag.Title;
                        tagButton.TagToolTip = tag.Title;
                    }
                    return;
                }
                var tag1 = e.NewValue as CustomTagModel;
                if (tag1 != null)
                {
                    var tagButton = d as TagButton;
                    tagButton.TagBackground = tag1.Color == null ? CustomTagCommon.BackgroundColor : tag1.Color;
                    tagButton.TagForground = tag1.Foreground == null ? CustomTagCommon.ForegroundColor : tag1.Foreground;
                    // A plain CustomTagModel is always shown disabled and unchecked. Setting
                    // TagIsChecked to false here can fire IsCheckedChanged, but that writes
                    // nothing because the source is not an ECustomTagModel.
                    tagButton.TagIsEnabled = false;
                    tagButton.TagIsChecked = false;
                    if (string.IsNullOrEmpty(tag1.Id))
                    {
                        tagButton.TagTitle = "...";
                        tagButton.TagToolTip = tag1.Title;
                    }
                    else
                    {
                        tagButton.TagTitle = tag1.Title;
                        tagButton.TagToolTip = tag1.Title;
                    }

                }
            }
        }

    }
}
