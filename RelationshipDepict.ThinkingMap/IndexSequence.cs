/*
 * Hands out a counter for each type string, starting at 1. The counters are kept in a string
 * dictionary that is loaded at construction from an ".is" file named after the key. After every
 * increment the whole dictionary is passed back to MemoryMappedFileService.Write.
 */
using Miverio.IA.Infrastructure.Core;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;

namespace RelationshipDepict.ThinkingMap
{
	public class IndexSequence
	{
		private MemoryMappedFileService _memoryMappedFileService;
		private Dictionary<string, string> SequenceList;
		public IndexSequence(string key)
		{
			var datalocation = RegistryHelper.GetRegistryData(Registry.LocalMachine, RegistryHelper.BrainMap_Uninstall, "DataLocation");
			if (!Directory.Exists(datalocation))
			{
				// When the registry location does not exist, the data goes beside the install
				// instead. Trimming the trailing backslash makes GetParent climb one level, so a
				// base of C:\App\bin\ gives C:\App\Data\IndexSeq.
				datalocation = Path.Combine(System.IO.Directory.GetParent(System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\')).FullName, "Data", "IndexSeq");
			}
			else
			{
				datalocation = Path.Combine(datalocation, "IndexSeq");
			}
			if (!Directory.Exists(datalocation))
			{
				Directory.CreateDirectory(datalocation);
			}
			var dataPath = Path.Combine(datalocation, key + ".is");
			_memoryMappedFileService = new MemoryMappedFileService(dataPath);
			SequenceList = _memoryMappedFileService.ReadData();
		}
		/// <summary>
		/// 自动获取类型从1开始的数值
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public int GetIndexSequence(string type)
		{
			int value = 1;
			if (SequenceList.ContainsKey(type))
			{
				// A stored "4" returns 5 and stores "5", while a type not yet seen returns 1.
				value = int.Parse(SequenceList[type]);
				SequenceList[type] = (++value).ToString();
			}
			else
			{
				SequenceList.Add(type, (value).ToString());
			}
			_memoryMappedFileService.Write(SequenceList);
			return value;
		}

	}
}
