/*
 * A text block that gets its own context menu with one item, which copies the whole text to the
 * clipboard. Empty or null text leaves the clipboard untouched.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 可复制的文本块：右键菜单"复制"把全部文本放入剪贴板
    /// </summary>
    public class SelectableTextBlock : TextBlock
    {
        public SelectableTextBlock()
        {
            var copy = new MenuItem { Header = "复制" };
            copy.Click += (s, e) =>
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    Clipboard.SetText(Text);
                }
            };
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(copy);
        }
    }
}
