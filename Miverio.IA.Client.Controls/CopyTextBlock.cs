/*
 * Adds mouse-drag text selection, a translucent highlight, and copying by Ctrl+C or context menu
 * to TextBlocks inside a window. Each HTextBlock finds its Window on load. On mouse enter it moves
 * the window's preview mouse, move and key handlers onto itself, so the block entered last drives
 * selection. A left press clears every block's highlight and records a start pointer. Moves during
 * a drag rebuild the TextRange movetr and redraw one AndorCopy adorner per covered line, and
 * release ends the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 选中区域的装饰层
    /// </summary>
    public class AndorCopy : Adorner
    {
        /// <summary>
        /// Opposite corners of the area to paint, taken by ApplyStyle from character rectangles of
        /// the adorned text block.
        /// </summary>
        public Point startPoint;
        public Point endPoint;
        public AndorCopy(UIElement adornedElement) : base(adornedElement)
        {       
        }

        /// <summary>
        /// Rect accepts the two corners in either order. The fill is #3399ff at 30% opacity so the
        /// text stays readable underneath, and the zero-thickness pen leaves no outline.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {           
            Rect drawRect = new Rect(this.startPoint, this.endPoint);
            SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3399ff"));
            brush.Opacity = 0.3;
            var myGeometryDrawing = new GeometryDrawing(
                brush,
                new Pen(Brushes.Black, 0),
                new RectangleGeometry(drawRect, 0, 0));
            drawingContext.DrawDrawing(myGeometryDrawing);
        }
    }
    /// <summary>
    /// 拓展的TextBlock类
    /// </summary>
    public class HTextBlock : TextBlock
    {
        /// <summary>
        /// 开始位置
        /// </summary>
        public TextPointer TextStartPoint;
        /// <summary>
        /// 选中的范围
        /// </summary>
        public TextRange movetr;

        /// <summary>
        /// 鼠标是否按下
        /// </summary>
        public bool IsDraging=false;

        #region // 方法

        /// <summary>
        /// Set by the Loaded handler. While it is null, AddEvent, clearStyle and the Ctrl+C
        /// fallback return without doing anything.
        /// </summary>
        public Window mainwindow=null;
        /// <summary>
        /// 构造函数 
        /// </summary>
        public HTextBlock()
        {
            // Only element-level handlers are attached here, because the window for the
            // window-level ones is known only after Loaded.
            try {
                this.Loaded += CopyTextBlock_Loaded;
                this.Unloaded += HTextBlock_Unloaded;
                this.MouseEnter += HTextBlock_MouseEnter;
                this.MouseMove += HTextBlock_MouseMove;
                this.MouseLeave += HTextBlock_MouseLeave;

            } catch{ }
        }

        /// <summary>
        /// Detaches this block's window handlers; removing a handler that is not attached has no
        /// effect.
        /// </summary>
        private void HTextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mainwindow != null)
            {
                mainwindow.PreviewMouseLeftButtonDown -= mainwindow_PreviewMouseLeftButtonDown;
                mainwindow.PreviewMouseLeftButtonUp -= mainwindow_PreviewMouseLeftButtonUp;
                mainwindow.MouseMove -= mainwindow_MouseMove;
                mainwindow.PreviewKeyDown -= mainwindow_PreviewKeyDown;
            }
        }

        private void HTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Arrow;
            }
            catch { }

        }

        private void HTextBlock_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void CopyTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // ParentOfType is the Telerik visual-tree helper; the nearest Window ancestor
                // becomes the host for all later handler wiring.
                mainwindow = this.ParentOfType<Window>();
               
            }
            catch { }
        }

        private void HTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                AddEvent();
            }
            catch (Exception ex)
            {
                Miverio.IA.LogService.LogLocal.LogLocalFactory.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Unhooks every HTextBlock in the window, this one included, before hooking this one. As a
        /// result one block's handlers sit on the window at a time, and re-entering the same block
        /// never doubles them. Example: entering block A and then block B leaves only B's handlers
        /// in place.
        /// </summary>
        private void AddEvent()
        {
            if (mainwindow == null)
                return;
            var children = mainwindow.ChildrenOfType<HTextBlock>();
            if (children != null)
            {
                HTextBlock[] ht = children.ToArray();
                if (ht != null && ht.Length > 0)
                {
                    for (int i = 0; i < ht.Length; i++)
                    {
                        ht[i].mainwindow.PreviewMouseLeftButtonDown -= ht[i].mainwindow_PreviewMouseLeftButtonDown;
                        ht[i].mainwindow.PreviewMouseLeftButtonUp -= ht[i].mainwindow_PreviewMouseLeftButtonUp;
                        ht[i].mainwindow.MouseMove -= ht[i].mainwindow_MouseMove;
                        ht[i].mainwindow.PreviewKeyDown -= ht[i].mainwindow_PreviewKeyDown;
                    }
                }
            }
            
            mainwindow.PreviewMouseLeftButtonDown += mainwindow_PreviewMouseLeftButtonDown;
            mainwindow.PreviewMouseLeftButtonUp += mainwindow_PreviewMouseLeftButtonUp;//清除事件
            mainwindow.MouseMove += mainwindow_MouseMove;
            mainwindow.PreviewKeyDown += mainwindow_PreviewKeyDown;
        }

        /// <summary>
        /// Ctrl+C copies this block's selection when it has text. Otherwise each block in the
        /// window with a non-empty selection is written to the clipboard in turn, so the last one
        /// found stays there. Clipboard errors are ignored.
        /// </summary>
        public void mainwindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
        
                if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    if (movetr != null && movetr.Text != "")
                    {
                        if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        {
                            try
                            {
                                System.Windows.Clipboard.SetText(movetr.Text);//复制文本内容
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        if (mainwindow == null)
                            return;
                        var children = mainwindow.ChildrenOfType<HTextBlock>();
                        if (children != null)
                        {
                            HTextBlock[] ht = children.ToArray();
                            if (ht.Length> 0)
                            {
                                for (int i = 0; i < ht.Length; i++)
                                {
                                    if (ht[i].movetr != null && ht[i].movetr.Text != "")
                                    {
                                        try
                                        {
                                            System.Windows.Clipboard.SetText(ht[i].movetr.Text);//复制文本内容
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
            catch { }
        }

        /// <summary>
        /// Extends the selection only while this block is dragging and the pointer is over this
        /// block or an AndorCopy. The highlight sits over the text, so moves over it arrive from
        /// the adorner.
        /// </summary>
        public void mainwindow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                var hTextBlock= (e.OriginalSource as DependencyObject).ParentOfType<HTextBlock>();
                TextBlock a = this;
                TextPointer textEndPointer = null;
                if ((hTextBlock!=null && hTextBlock==this)||(e.OriginalSource==this || e.OriginalSource.GetType()==typeof(AndorCopy)))
                {
                   
                    if (IsDraging && TextStartPoint != null)
                    {
                        //如果选择多文本，删除上一个选择
                        clearthisStyle();
                       
                        // The old line adorners are removed just above so the redraw does not
                        // stack on them. Passing true snaps to the nearest character; if the call
                        // throws, the selection runs to the end of the content.
                        System.Windows.Point p = e.GetPosition(this);
                        try {
                            textEndPointer = GetPositionFromPoint(p, true);
                        }
                        catch { textEndPointer = a.ContentEnd; }

                        // The range is created once and then moved with Select, so the object read
                        // by Ctrl+C and the menu is updated in place.
                        if (movetr == null)
                            movetr = new TextRange(TextStartPoint, textEndPointer);
                        else
                        {
                            movetr.Select(TextStartPoint, textEndPointer);
                        }
                        ApplyStyle(movetr);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the drag ends here; movetr and the highlight remain, so the text can still be
        /// copied after release.
        /// </summary>
        public void mainwindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextStartPoint = null;
            IsDraging = false;
        }
        /// <summary>
        /// clearStyle runs on every left press anywhere in the window, before the code decides
        /// whether the press starts a drag here.
        /// </summary>
        public void mainwindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            clearStyle();

            TextPointer textEndPointer = null;
            TextBlock a = this;
            try
            {
                if (e.OriginalSource != null)
                {
                    var hTextBlock = (e.OriginalSource as DependencyObject).ParentOfType<HTextBlock>();
                    if ((hTextBlock!=null && hTextBlock==this) || e.OriginalSource==this)
                        {
                            IsDraging = true;
                            System.Windows.Point p = e.GetPosition(this);
                            textEndPointer = GetPositionFromPoint(p, true);
                            return;
                        }
                }
                return;
            }
            catch
            {
                return;
            }
            finally
            {

                // The finally block runs on every path, including presses outside this block and
                // exceptions. TextStartPoint is therefore always reset, either to the pointer
                // under the mouse or to ContentEnd when none was found. IsDraging is not set on
                // those other paths.
                if (textEndPointer == null)
                {
                    //无文本时为最后
                    TextStartPoint = a.ContentEnd;
                }
                else
                {
                    TextStartPoint = textEndPointer;
                }

            }
        }

        public void Reset()
        {
            TextStartPoint = null;
            IsDraging=false;
            movetr = null;
        }
        /// <summary>
        /// Splits the range into lines by its pixel height, measured against the start character's
        /// height, and adds one adorner per line. Example: start top 20, height 16, end bottom 68
        /// gives 3 rows. Row 20–36 begins at the start x, row 36–52 spans 0 to ActualWidth, and row
        /// 52–68 ends at the end x. A one-line range gives 1 row, both of whose corners are
        /// overridden.
        /// </summary>
        void ApplyStyle(TextRange tr)
        {
            double textWidth = this.ActualWidth;

            TextPointer sp = tr.Start;
            TextPointer sd = tr.End;
            Rect startRect = sp.GetCharacterRect(LogicalDirection.Forward);
            Rect endRect = sd.GetCharacterRect(LogicalDirection.Forward);
            Point pStart = startRect.TopLeft;
            Point pEnd = endRect.BottomRight;
            //单行高度
            double single = startRect.Bottom - startRect.Top;
            //划分成多行
            double rows = Math.Round((pEnd.Y - pStart.Y) / single);
            int erow = int.Parse(rows.ToString());
            AdornerLayer myAdornerLayer;
            myAdornerLayer = AdornerLayer.GetAdornerLayer(this);
            for (int i = 0; i < erow; i++)
            {
                Point startPoint = new Point(0, pStart.Y + i * single);
                Point endPoint = new Point(textWidth, pStart.Y+( i+1)* single);
                if (i == 0)
                {
                    startPoint = pStart;
                }
                if (i == erow - 1)
                {
                    endPoint = pEnd;
                }
                Adorner myDrawingAdorner = new AndorCopy(this) { startPoint = startPoint, endPoint = endPoint };
                // Each adorner takes the same mouse handlers so presses and drags over the
                // highlight keep working. Its menu item copies the block's current movetr text.
                myDrawingAdorner.PreviewMouseLeftButtonUp += mainwindow_PreviewMouseLeftButtonUp;//清除事件
                myDrawingAdorner.PreviewMouseLeftButtonDown += mainwindow_PreviewMouseLeftButtonDown;
                myDrawingAdorner.MouseMove += mainwindow_MouseMove;
                myDrawingAdorner.ContextMenu = new ContextMenu();
                MenuItem cut = new MenuItem() { Header = "复制(C) Ctrl+C" };
                cut.Click += (a, b) =>
                {
                    try
                    {
                        System.Windows.Clipboard.SetText(movetr.Text);//复制文本内容
                    }
                    catch
                    {
                    }
                };
                myDrawingAdorner.ContextMenu.Items.Add(cut);
                myAdornerLayer.Add(myDrawingAdorner);
            }
        }
        /// <summary>
        /// Resets every other block and removes the adorners of all blocks, this one included. This
        /// block's movetr is kept, and the next drag move reselects it.
        /// </summary>
        private void clearStyle()
        {
            if (mainwindow == null)
                return;
            var children = mainwindow.ChildrenOfType<HTextBlock>().ToList();
            if (children != null)
            {
                foreach (HTextBlock c in children)
                {
                    try
                    {
                        if (c != this)
                            c.Reset();
                        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(c);
                        if (adornerLayer != null && adornerLayer.GetAdorners(c) != null)
                            foreach (var item in adornerLayer.GetAdorners(c))
                            {
                                adornerLayer.Remove(item);
                            }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Removes only this block's adorners during a drag. Errors, such as a missing adorner
        /// layer, are swallowed.
        /// </summary>
        private void clearthisStyle()
        {
            try
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer.GetAdorners(this) != null)
                    foreach (var item in adornerLayer.GetAdorners(this))
                    {
                        adornerLayer.Remove(item);
                    }
            }
            catch { }
        }
    }
    #endregion
}
