/*
 * Declares an empty view model that adds nothing to ViewModelBase.
 */
using Miverio.IA.Client.Controls;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    public class PhoneInfoStaticModel : ViewModelBase 
    {
        
    }
}
