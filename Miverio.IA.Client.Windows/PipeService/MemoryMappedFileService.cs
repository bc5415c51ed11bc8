/*
 * Shares a string dictionary between processes through a named memory-mapped file and a named
 * auto-reset event. Write serializes the dictionary to offset 0 of the view and signals the event.
 * ReadAsynchronous starts a single background task that waits for that signal, rereads the whole
 * view and raises ReadAsynchronousEvent with the result. Every process passing the same file name
 * attaches to the same map and event, since both names come from it. Dispose sets a stop event to
 * end the read loop before it releases the handles.
 */
using Miverio.IA.Infrastructure.Core.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Miverio.IA.Client.Windows.PipeService
{
    /// <summary>
    /// 应用程序之间共享数据——内存映射文件
    /// </summary>
    public class MemoryMappedFileService : IDisposable
    {
        /// <summary>
        /// Capacity of the mapping and the size of every read: 1 * 1024 * 1024 = 1,048,576 bytes.
        /// </summary>
        private const int FILE_SIZE = 1 * 1024 * 1024;

        private MemoryMappedFile memoryFile;

        private EventWaitHandle mappedEvent;

        private MemoryMappedViewAccessor accessor;

        private Task ReadTask;

        private bool isDispose;

        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// 内存映射文件——打开的文件名必须是完整的带后缀的名字
        /// 如报表：打开Reports.db，打开的文件名必现是"Reports.db"
        /// </summary>
        /// <param name="filename"></param>
        public MemoryMappedFileService(string filename)
        {
            // For "Reports.db" the map name is "Reports" and the event name is
            // "ReportsWaitHandle"; the full file name is still needed when the file must back a
            // new mapping.
            string name = Path.GetFileNameWithoutExtension(filename);
            try
            {
                memoryFile = MemoryMappedFile.OpenExisting(name);
            }
            catch
            {
                // No mapping exists under this name yet, so one is created over the file on disk
                // with FILE_SIZE capacity.
                memoryFile = MemoryMappedFile.CreateFromFile(filename, FileMode.OpenOrCreate, name, FILE_SIZE);
            }
            accessor = memoryFile.CreateViewAccessor();

            string handleName = name + "WaitHandle";
            try
            {
                mappedEvent = EventWaitHandle.OpenExisting(handleName);
            }
            catch
            {
                // Auto-reset: each Set releases one waiting reader, and the event then resets
                // itself.
                mappedEvent = new EventWaitHandle(false, EventResetMode.AutoReset, handleName);
            }
        }

        /// <summary>
        ///  向内存映射文件写数据
        /// </summary>
        /// <param name="value"></param>
        public void Write(Dictionary<string, string> value)
        {
            var data = MapToArray(value);
            // Bytes go at offset 0 with no length header; ReadData later deserializes the full
            // buffer from offset 0.
            accessor.WriteArray(0, data, 0, data.Length);

            mappedEvent.Set();
        }
        /// <summary>
        /// 异步读文件
        /// </summary>
        public void ReadAsynchronous()
        {
            // Only the first call starts the reader; later calls do nothing.
            if (ReadTask == null)
            {
                ReadTask = Task.Factory.StartNew(() =>
                {
                    // WaitAny returns 0 for mappedEvent, so each signal runs one read; stopEvent
                    // (index 1) ends the loop.
                    while (WaitHandle.WaitAny(new WaitHandle[] { mappedEvent, stopEvent }) == 0)
                    {
                        if (isDispose)
                        {
                            break;
                        }
                        var data = ReadData();

                        ReadAsynchronousEvent?.Invoke(accessor, data);
                        
                    }
                });

            }
        }

        /// <summary>
        /// 读取内存映射文件内容
        /// </summary>
        public Dictionary<string, string> ReadData()
        {
            var data = new byte[FILE_SIZE];
            accessor.ReadArray(0, data, 0, FILE_SIZE);
            var dictionary = MapToDic(data);
            return dictionary;
        }

        public event Action<MemoryMappedViewAccessor, Dictionary<string, string>> ReadAsynchronousEvent;
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            isDispose = true;
            stopEvent.Set();
            // Waiting is skipped when Dispose runs inside the read task itself, such as from an
            // event handler, because the task would be waiting for itself.
            if (ReadTask != null && Task.CurrentId != ReadTask.Id)
            {
                Task.WaitAny(ReadTask);
            }
            if (memoryFile != null)
            {
                memoryFile.Dispose();
            }
            if (accessor != null)
            {
                accessor.Dispose();
            }
            if (mappedEvent != null)
            {
                mappedEvent.Dispose();
            }
            ReadAsynchronousEvent = null;
            if (ReadTask != null && ReadTask.IsCompleted)
            {
                ReadTask.Dispose();
            }
        }

        private byte[] MapToArray(Dictionary<string, string> data)
        {
            if (data == null)
            {
                return null;
            }
            var serializer = new BinarySerializer<Dictionary<string, string>>();
            return serializer.Serialize(data);
        }

        private Dictionary<string, string> MapToDic(byte[] data)
        {
            var res = new Dictionary<string, string>();
            // An all-zero buffer means nothing has been written yet, so an empty dictionary comes
            // back instead of a deserialization attempt.
            if (data.Max() == 0)
            {
                return res;
            }
            var deserializer = new BinarySerializer<Dictionary<string, string>>();
            res = deserializer.Deserialize(data);
            return res;
        }
    }
}
