/*
 * Pans the diagram by dragging. MouseDown clears the hit flags, records whether the left button
 * hit a root-level node or the right button hit empty background, and stores the start positions.
 * MouseMove, while the button is down, asks once per drag through GraphPanStarting whether panning
 * may begin, then publishes GraphPanned with the graph position shifted by the mouse delta.
 * MouseUp publishes GraphPanStopped and hands control back to the primary tool, and OnDeactivated
 * resets the positions to NaN.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 平移工具
    /// </summary>
    public class HPanningTool : PrimaryMouseTool
    {
        #region 字段、属性
        /// <summary>
        /// 移动中
        /// </summary>
        private bool isPanning = false;
        /// <summary>
        /// 当前位置
        /// </summary>
        private Point currentPoint;
        /// <summary>
        /// 是否点击图形
        /// </summary>
        bool hitSubjectShape;
        /// <summary>
        /// 移动命中的是背景
        /// </summary>
        bool hitDiagram;

        /// <summary>
        /// 原始位置
        /// </summary>
        private Point originalGraphPosition = new Point(double.NaN, double.NaN);
        /// <summary>
        /// 当前位置
        /// </summary>
        private Point currentGraphPosition = new Point(double.NaN, double.NaN);
        /// <summary>
        /// 更新中的位置
        /// </summary>
        private Point updatedGraphPosition = new Point(double.NaN, double.NaN);

        /// <summary>
        /// 工具名称
        /// </summary>
        public const string ToolName = "Panning Tool";

        #endregion
    
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        public HPanningTool()
            : base(ToolName)
        {
            //设置光标
            Cursor = DiagramCursors.Panning;
        }

        #endregion

        #region 外部事件
        /// <summary>
        /// 在元素上移动
        /// </summary>
        /// <param name="e"></param>
        public override bool MouseMove(PointerArgs e)
        {
            // Panning needs the tool to be active or one of the hit flags to be set, and it needs
            // either nothing under the mouse or a flagged hit; a drag that starts on an ordinary
            // node falls through to the base tool.
            if ((IsActive || hitSubjectShape || hitDiagram) && (HitItem == null || hitSubjectShape || hitDiagram))
            {
                if (ToolService.IsMouseDown)
                {
                    // Once isPanning is true, StartPan is skipped, so GraphPanStarting is raised
                    // only once per drag.
                    if (isPanning || this.StartPan(e))
                    {
                        //设置鼠标样子
                        Mouse.SetCursor(Cursors.Hand);
                        //鼠标捕捉
                        Graph.IsMouseCaptured = true;

                        Point tempPoint = e.Point;
                        // Example: graph position (10,20), last mouse point (100,100) and new
                        // point (115,95) give an updated position of (25,15).
                        double x = this.currentGraphPosition.X + tempPoint.X - this.currentPoint.X;
                        double y = this.currentGraphPosition.Y + tempPoint.Y - this.currentPoint.Y;
                        this.updatedGraphPosition = new Point(x, y);

                        PositionChangedEventArgs positionChangedEventArgs = new PositionChangedEventArgs(this.currentGraphPosition, this.updatedGraphPosition, (System.Collections.Generic.IEnumerable<IDiagramItem>)null);

                        //发布画布移动事件
                        this.Graph.PublishDiagramEvent(DiagramEvent.GraphPanned, positionChangedEventArgs);

                        // Moving both anchors forward makes each later move apply only the delta
                        // since the previous move, not since MouseDown.
                        this.currentPoint = tempPoint;
                        this.currentGraphPosition = this.updatedGraphPosition;
                        return true;
                    }
                }
            }
            return base.MouseMove(e);
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="e"></param>
        public override bool MouseDown(PointerArgs e)
        {
            // The flags are cleared on every press so a hit from the previous drag does not carry
            // over.
            hitSubjectShape = false;
            hitDiagram = false;
            HitItem = HitTestService.ItemUnderMouse;
            // A left-button press counts only when the item's content is an OrgTeamViewModel at
            // root level.
            if (Mouse.LeftButton == MouseButtonState.Pressed && HitItem != null)
            {
                OrgTeamViewModel shapeModel = HitItem.Content as OrgTeamViewModel;
                if (shapeModel != null && shapeModel.Level == NodeLevelEnum.Root)
                {
                    hitSubjectShape = true;
                }
            }
            else if (Mouse.RightButton == MouseButtonState.Pressed && HitItem == null)
            {
                // A right-button press on empty background also allows panning.
                hitDiagram = true;
            }
            // Both graph anchors start at the current graph position, which MouseMove then
            // offsets.
            originalGraphPosition = Graph.Position;
            currentGraphPosition = originalGraphPosition;
            isPanning = false;
            // InitialPoint keeps the press point for the GraphPanStopped arguments.
            InitialPoint = currentPoint = e.Point;
            return base.MouseDown(e);
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        /// <param name="e"></param>
        public override bool MouseUp(PointerArgs e)
        {
            if (IsActive)
            {
                if (isPanning)
                {
                    // The stop event carries mouse start and end points, not graph positions.
                    Graph.PublishDiagramEvent(DiagramEvent.GraphPanStopped, new PositionChangedEventArgs(InitialPoint.Value, e.Point, null));
                }
                isPanning = false;
                ToolService.ActivatePrimaryTool();
            }
            return base.MouseUp(e);
        }

        /// <summary>
        /// 按键按下
        /// </summary>
        /// <param name="key"></param>
        public override bool KeyDown(KeyArgs key)
        {
            if (IsActive)
            {
                //处理快捷键
                bool isHandled = base.KeyDown(key);
                // While Ctrl is not held, any key returns to the primary tool and reports the key
                // as handled.
                if (!ToolService.IsControlDown)
                {
                    ToolService.ActivatePrimaryTool();
                    return true;
                }
                return isHandled;
            }
            // An inactive tool does not pass keys to the base tool.
            return false;
        }

        /// <summary>
        /// 离开激活状态
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // NaN marks that no drag is in progress; MouseDown assigns real values before any move
            // uses them.
            originalGraphPosition = new Point(double.NaN, double.NaN);
            currentGraphPosition = new Point(double.NaN, double.NaN);
            updatedGraphPosition = new Point(double.NaN, double.NaN);
        }
        #endregion

        #region 内部事件
        /// <summary>
        /// 开始移动画布
        /// </summary>
        /// <returns></returns>
        private bool StartPan(PointerArgs e)
        {
            CancelingPositionChangedEventArgs e2 = new CancelingPositionChangedEventArgs(this.currentPoint, e.Point);
            // A true result from publishing GraphPanStarting leaves isPanning false, so panning
            // does not start and StartPan is tried again on the next move.
            this.isPanning = !Graph.PublishDiagramEvent(DiagramEvent.GraphPanStarting, e2);
            return this.isPanning;
        }
        #endregion
    }
}
