/*
 * Declares a resource lookup contract: value lists by key, single values within a named range,
 * whole ranges as key/value dictionaries, and all WPF DataTemplates, each mostly paired with a
 * "Name" variant.
 */
using System.Collections.Generic;
using System.Windows;

namespace Miverio.IA.Client.Windows
{
    public interface IGetResource
    {
        List<string> GetDatas(string key);
        List<string> GetNameDatas(string key);
        string GetData(string range, string key);
        string GetNameData(string range, string key);
        Dictionary<string, string> GetResourcesByRange(string range);
        Dictionary<string, string> GetNameResourcesByRange(string range);
        Dictionary<string, DataTemplate> GetAllDataTemplate();
    }
}
