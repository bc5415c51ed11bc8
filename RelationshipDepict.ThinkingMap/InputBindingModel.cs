/*
 * Plain record for a key binding: a source object, property paths for the command and its
 * parameter, and a key with modifiers.
 */
using Miverio.IA.Infrastructure.Core;
using System.Windows.Input;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 输入绑定model
    /// </summary>
    public class InputBindingModel 
    {
        public object Source { get; set; }

        public string CommandPropertyPath { get; set; }

        public string ParamPropertyPath { get; set; }

        public Key Key { get; set;}

        public ModifierKeys Modifiers { get; set; }
    }
}
