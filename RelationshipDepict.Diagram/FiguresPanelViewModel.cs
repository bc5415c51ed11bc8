/*
 * View model paired with FiguresPanelView by the registration attribute; it holds no state and
 * does nothing during setup.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System.Collections.Generic;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    [RegisterViewModelUrl(typeof(FiguresPanelView), null, false)]
    public class FiguresPanelViewModel : HViewModelBase
    {
        /// <summary>
        /// Any supplied parameters, including the null default, are ignored.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {

        }

        public override void Initialized()
        {

        }
    }
}
