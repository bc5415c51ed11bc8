/*
 * Contract for reading string resources by key or by range, with parallel Name variants, and for
 * listing all data templates by key.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Controls
{
    public interface IGetResource
    {
        List<string> GetDatas(string key);
        List<string> GetNameDatas(string key);
        string GetData(string range, string key);
        string GetNameData(string range, string key);
        Dictionary<string, string> GetResourcesByRange(string range);
        Dictionary<string, string> GetNameResourcesByRange(string range);
        Dictionary<string, System.Windows.DataTemplate> GetAllDataTemplate();
    }

}
