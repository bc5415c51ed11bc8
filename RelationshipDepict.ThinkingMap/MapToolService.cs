using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.Collections;
using System.Windows;
using System.Windows.Input;


using Telerik.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Manages the tools of the diagram.
    /// </summary>
    public class MapToolService : MapGraphServiceBase, IToolService, IMouseListener, IKeyboardListener
    {
        private readonly ObservableCollection<ITool> toolList;
        private readonly IGraphServiceLocator serviceLocator;
        private string primaryTool;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapToolService"/> class.
        /// </summary>
        public MapToolService(IGraphInternal graph, IGraphServiceLocator serviceLocator)
          : base(graph)
        {
            this.serviceLocator = serviceLocator;
            this.toolList = new ObservableCollection<ITool>();
            // Subscribe before adding the default tools, otherwise they would be added without
            // receiving ToolService and Initialize.
            this.ToolList.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnToolListCollectionChanged);
            this.AddDefaultTools();
        }
        
        /// <summary>
        /// Gets the active tool in DiagramToolService.
        /// </summary>
        public ITool ActiveTool
        {
            // SingleOrDefault throws if more than one tool reports IsActive, so at most one tool
            // may be active at a time.
            get { return this.ToolList.Where(t => t.IsActive).SingleOrDefault(); }
        }
        
        /// <summary>
        /// Gets the associated Graph instance in DiagramToolService.
        /// </summary>
        public IGraphInternal Graph
        {
            get { return base.Graph; }
        }

        /// <summary>
        /// Gets or sets the primary tool.
        /// </summary>
        /// <value>The primary tool.</value>
        public string PrimaryTool
        {
            get
            {
                return this.primaryTool;
            }
            set
            {
                // Setting the same name again does nothing, so it will not re-activate the tool;
                // use ActivatePrimaryTool for that.
                if (this.primaryTool != value)
                {
                    this.primaryTool = value;
                    /* in this case, we activate the primary tool if this property has been changed */
                    this.ActivateTool(this.primaryTool);
                }
            }
        }

        /// <summary>
        /// Gets the internal ToolList instance in DiagramToolService.
        /// </summary>
        public ObservableCollection<ITool> ToolList
        {
            get
            {
                return this.toolList;
            }
        }

        public bool IsControlDown { get; set; }

        public bool IsAltDown { get; set; }

        public bool IsMouseDown { get; set; }

        public void ActivatePrimaryTool()
        {
            this.ActivateTool(this.primaryTool);
        }

        /// <summary>
        /// Searches a tool with specific name in the ToolList and returns it.
        /// </summary>
        /// <param name="name">The name of the tool to find.</param>
        /// <returns>An ITool instance that has the given name.</returns>
        public ITool FindTool(string name)
        {
            var items = this.ToolList.ToList().Where(i => i.Name == name);
            // Returns the first tool with a matching name, or null when none matches; duplicate
            // names are allowed but later ones are never found.
            return items.Count() > 0 ? items.First() : null;
        }

        /// <summary>
        /// Invokes MouseDoubleClick for all the tools from ToolList.
        /// </summary>
        /// <param name="e">The pointer arguments for this event.</param>
        public bool MouseDoubleClick(PointerArgs e)
        {
          // Any stops at the first tool that returns true, so list order decides which tool
          // handles the event and later tools never see it.
          return ToolList.OfType<IMouseListener>().Any(tool => tool.MouseDoubleClick(e));
        }

        /// <summary>
        /// Invokes MouseDown for all the tools from ToolList.
        /// </summary>
        /// <param name="e">The pointer arguments for this event.</param>
        public bool MouseDown(PointerArgs e)
        {
            // Set before dispatch so tools can read IsMouseDown during their own MouseDown
            // handling.
            this.IsMouseDown = true;
            return this.ToolList.OfType<IMouseListener>().Any(tool => tool.MouseDown(e));
        }

        /// <summary>
        /// Invokes MouseMove for all the tools from ToolList.
        /// </summary>
        /// <param name="e">The pointer arguments for this event.</param>
        public bool MouseMove(PointerArgs e)
        {
          return this.ToolList.OfType<IMouseListener>().Any(tool => tool.MouseMove(e));
        }

        /// <summary>
        /// Invokes MouseUp for all the tools from ToolList.
        /// </summary>
        /// <param name="e">The pointer arguments for this event.</param>
        public bool MouseUp(PointerArgs e)
        {
          // Tools still see IsMouseDown as true while handling MouseUp; it is cleared only after
          // all of them have run.
          bool flag = this.ToolList.OfType<IMouseListener>().Any(tool => tool.MouseUp(e));
          this.IsMouseDown = false;
          return flag;
    }

        /// <summary>
        /// Invokes KeyDown for all the tools from ToolList.
        /// </summary>
        /// <param name="key">Keyboard key</param>
        public bool KeyDown(KeyArgs key)
        {
            // Tab is reported as handled and never reaches any tool.
            if (key.Key == Key.Tab)
            {
              return true;
            }

            return this.ToolList.OfType<IKeyboardListener>().Any(tool => tool.KeyDown(key));
        }

        /// <summary>
        /// Invokes KeyUp for all the tools from ToolList.
        /// </summary>
        /// <param name="key">Keyboard key</param>
        public bool KeyUp(KeyArgs key)
        {
          return this.ToolList.OfType<IKeyboardListener>().Any(tool => tool.KeyUp(key));
        }

        /// <summary>
        /// Deactivates the given tool.
        /// </summary>
        /// <param name="tool">The tool to be deactivated.</param>
        /// <returns>True if the operation is successful, otherwise false.</returns>
        public bool DeactivateTool(ITool tool)
        {
            bool result = false;
            // A disabled or inactive tool is left untouched and false is returned.
            if (tool != null && tool.IsEnabled && tool.IsActive)
            {
                result = tool.DeactivateTool();
            }

            return result;
        }

        /// <summary>
        /// Activates the tool with the given name.
        /// </summary>
        /// <param name="toolName">The tool's name to be activated.</param>
        /// <returns>The tool with the given name, or null if there is none.</returns>
        public ITool ActivateTool(string toolName)
        {
            ITool result = this.FindTool(toolName);
            // A name that matches no tool returns null and leaves the current active tool as it
            // is.
            this.ActivateTool(result);
            return result;
        }

        /// <summary>
        /// Checks if the control button is pressed.
        /// </summary>
        /// <returns>True if it is pressed otherwise false.</returns>
        internal static bool IsControlKeyDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        internal static bool IsAltKeyDown()
        {
            return (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
        }

        /// <summary>
        /// Each added tool gets this service and the locator before use; items that are not ITool
        /// would throw in Cast.
        /// </summary>
        private void ToolAdded(IEnumerable elements)
        {
            foreach (var tool in elements.Cast<ITool>())
            {
                tool.ToolService = this;
                tool.Initialize(this.serviceLocator);
            }
        }

        private void OnToolListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Remove, Move and Reset need no handling here because tools are only wired up
                // when added.
                case NotifyCollectionChangedAction.Add:
                    this.ToolAdded(e.NewItems);
                    break;
                // A replacing tool needs the same setup as an added one.
                case NotifyCollectionChangedAction.Replace:
                    this.ToolAdded(e.NewItems);
                    break;
            }
        }

        private bool ActivateTool(ITool tool)
        {
            if (tool == null)
            {
                return false;
            }

            if (this.ActiveTool != null)
            {
                // The current tool is deactivated even when the new tool is disabled, which can
                // leave no tool active.
                ActiveTool.DeactivateTool();
            }
            // Activation is attempted only when the tool is enabled.
            return tool.IsEnabled && tool.ActivateTool();
        }

        /// <summary>
        /// Order here sets the dispatch priority for mouse and key events, because dispatch stops
        /// at the first tool that handles them.
        /// </summary>
        private void AddDefaultTools()
        {
            this.ToolList.Add(new PointerTool());
            this.ToolList.Add(new PathTool());
            this.ToolList.Add(new PencilTool());
            this.ToolList.Add(new TextTool());
            this.ToolList.Add(new PanningTool());
            this.ToolList.Add(new ConnectionTool());
            this.ToolList.Add(new DraggingTool());
            this.ToolList.Add(new ConnectionManipulationTool());
            this.ToolList.Add(new ManipulationTool("Resizing ToolNESW"));
            this.ToolList.Add(new ManipulationTool("Resizing ToolNWSE"));
            this.ToolList.Add(new ManipulationTool("Resizing ToolSENW"));
            this.ToolList.Add(new ManipulationTool("Resizing ToolSWNE"));
            this.ToolList.Add(new ManipulationTool("Rotation Tool"));
            this.ToolList.Add(new RectangleSelectionTool());
            // Setting PrimaryTool also activates the tool, so the service starts with the pointer
            // tool active.
            this.PrimaryTool = "Pointer Tool";
        }
    }
}
