/*
 * Hands out per-type running numbers that persist in a file named by key plus ".is" under the user
 * app-data path. The map is read once in the constructor and rewritten whole on every call.
 */
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.PipeService;
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    public class IndexSequence
    {
        MemoryMappedFileService _memoryMappedFileService;

        Dictionary<string,string>  SequenceList;


        public IndexSequence(string key)
        {
            string source = Miverio.IA.Client.Common.AppContext.UserAppDataFullPath + key + ".is";

            _memoryMappedFileService = new MemoryMappedFileService(source);
            SequenceList = _memoryMappedFileService.ReadData();
        }

        public int GetIndexSequence(string type)
        {
            // The first call for a type stores and returns 1, and later calls return the stored
            // value plus one (1, then 2). A non-numeric stored value makes int.Parse throw.
            int index = 1;
            if(SequenceList.ContainsKey(type))
            {
                index = int.Parse(SequenceList[type]);
                SequenceList[type] = (++index).ToString();
            }
            //第一次初始化的时候，需要加上
            else
            {
                SequenceList.Add(type, index.ToString());
            }

            //将序号重新写回缓存文件
            _memoryMappedFileService.Write(SequenceList);

            return index;
        }
    }
}
