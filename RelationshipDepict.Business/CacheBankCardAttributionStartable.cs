/*
 * Keeps bank card attribution records in a process-wide in-memory cache, filled from paged
 * Protobuf files in an AttributionData folder under the application base directory, and fills
 * blank bank and attribution columns in the database by card-number prefix.
 * GetAllBankCardAttibution is the read path: it serves the cache, or loads the page files through
 * LoadFileCache first. GenereteCacheFile writes the page files that LoadFileCache reads. The cache
 * is static, so every instance shares it.
 */
using Castle.Core;
using Dapper.Contrib.Extensions;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Serializer;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 初始化银行卡归属地
    /// </summary>
    [IocRegister(typeof(IStartable))]
    public class CacheBankCardAttributionStartable : IStartable
    {
        /// <summary>
        /// 银行卡归属地省市缓存
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, BankCardAttibutionDto>> BankCardAttributionCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, BankCardAttibutionDto>>();
        /// <summary>
        /// Database access used only by SynchronizateCardAttribution.
        /// </summary>
        private RelationshipDepict.Data.IMysqlDb _dbContext;
        /// <summary>
        /// Used both as the cache key and as the base name of the page files, such as
        /// bankcardattribution_0 and bankcardattribution_1.
        /// </summary>
        private string bankcardattrFileName = "bankcardattribution";
        private static string CacheFiles = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AttributionData");
        /// <summary>
        /// Maximum entries per page file.
        /// </summary>
        private int pageSize = 100 * 1000;

        public CacheBankCardAttributionStartable(RelationshipDepict.Data.IMysqlDb dbContext)
        {
            this._dbContext = dbContext;
        }

        public void LoadbaseData()
        {
            ConcurrentDictionary<string, BankCardAttibutionDto> bankCardAttibutionDtos = new ConcurrentDictionary<string, BankCardAttibutionDto>();

            BankCardAttributionCache.TryGetValue(bankcardattrFileName, out bankCardAttibutionDtos);
        }

        public List<BankCardAttibutionDto> GetAllBankCardAttibution()
        {
            ConcurrentDictionary<string, BankCardAttibutionDto> bankCardAttibutionDtos = new ConcurrentDictionary<string, BankCardAttibutionDto>();

            // The second loop check (after LoadFileCache) finds the entry here and returns its
            // values.
            if (BankCardAttributionCache.TryGetValue(bankcardattrFileName, out bankCardAttibutionDtos)&& bankCardAttibutionDtos!=null)
            {
                return bankCardAttibutionDtos.Values.ToList();
            }

            LoadFileCache();

            LoadbaseData();

            // LoadFileCache adds nothing when no page file holds data, so the key can still be
            // missing; an empty list is returned instead of recursing.
            if (!BankCardAttributionCache.ContainsKey(bankcardattrFileName))
            {
                return new List<BankCardAttibutionDto>();
            }

            // The key is now present, so this recursive call returns from the cache on its first
            // check.
            return GetAllBankCardAttibution();
        }


        public void SynchronizateCardAttribution()
        {   
            // Prefix lengths run from 6 through 12. Each update touches only rows whose column is
            // still empty, so the shortest matching prefix wins: a row matched at length 6 is
            // skipped by every later length.
            for (int i = 6; i < 13; i++)
            {
                // Each pass tries ACCOUNT first, then BANKCARDNUMBER for rows ACCOUNT did not
                // match.
                this._dbContext.SqlDapper.ExecuteCommand($@"update t_rs_bankcarduserinfo a ,t_rs_bankcardattribution b  
                                                    set a.ATTRIBUTION = CONCAT(b.Province,'-',b.Region)
                                                    where left(a.ACCOUNT, @number) = b.Attribution and a.ATTRIBUTION = ''", new { number = i });
                this._dbContext.SqlDapper.ExecuteCommand($@"update t_rs_bankcarduserinfo a ,t_rs_bankcardattribution b  
                                                    set a.ATTRIBUTION = CONCAT(b.Province,'-',b.Region)
                                                    where left(a.BANKCARDNUMBER,  @number) = b.Attribution and a.ATTRIBUTION = ''", new { number = i });

                // Bank name and card type come from the BIN table and follow the same
                // shortest-prefix order.
                this._dbContext.SqlDapper.ExecuteCommand($@"update t_rs_bankcarduserinfo a ,t_rs_bankbins b  
                                                    set a.BANKNAME = b.BankName,a.BANKCARDTYPE = b.BankCardType
                                                    where left(a.ACCOUNT, @number) = b.CardBin and a.BANKNAME = ''", new { number = i });

                this._dbContext.SqlDapper.ExecuteCommand($@"update t_rs_bankcarduserinfo a ,t_rs_bankbins b  
                                                    set a.BANKNAME = b.BankName,a.BANKCARDTYPE = b.BankCardType
                                                    where left(a.BANKCARDNUMBER, @number) = b.CardBin and a.BANKNAME = ''", new { number = i });
            }

        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        #region private method


        /// <summary>
        /// Returns the full path of the base file name, not a concrete file, after creating the
        /// folder if needed.
        /// </summary>
        private string GetTaskCacheFile(string name)
        {
            var folder = CacheFiles;
            var file_name = Path.Combine(folder, name);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return file_name;
        }

        private List<string> GetCacheFiles(string name)
        {
            // Matches every file in the folder whose name starts with the base name, so all
            // numbered pages are found.
            return Directory.GetFiles(Path.GetDirectoryName(name)).Where(T => Path.GetFileName(T).StartsWith(Path.GetFileName(name))).ToList();
        }

        private void DeleteCacheFile(string name)
        {
            var files = GetCacheFiles(name);

            if (files != null)
            {
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
        }

        private void GenereteCacheFile(ConcurrentDictionary<string, BankCardAttibutionDto> dtos)
        {
            var file_name = GetTaskCacheFile(bankcardattrFileName);

            // Old pages are removed first, so pages left over from a larger earlier set are not
            // read back later.
            DeleteCacheFile(file_name);

            if (dtos.Count == 0)
            {
                return;
            }

            // For example, 250,000 entries give 250000 / 100000 + 1 = 3 pages of 100,000, 100,000
            // and 50,000.
            var pages = dtos.Count / pageSize + 1;

            Dictionary<string, BankCardAttibutionDto> dic = null;

            for (var i = 0; i < pages; i++)
            {
                dic = dtos.Skip(i * pageSize).Take(pageSize).ToDictionary(K => K.Key, V => V.Value);

                var page_data = SerializeHelp.ProtobufSerializer(dic);

                // Page files are suffixed _0, _1 and so on after the base path.
                File.WriteAllBytes($"{file_name}_{i}", page_data);
            }
        }

        private void LoadFileCache()
        {
            ConcurrentDictionary<string, BankCardAttibutionDto> dtos = null;

            // An existing cache entry is never reloaded from disk.
            if (BankCardAttributionCache.TryGetValue(bankcardattrFileName, out dtos))
            {
                return;
            }

            dtos = new ConcurrentDictionary<string, BankCardAttibutionDto>();

            var file_name = GetTaskCacheFile(bankcardattrFileName);

            // Pages are read in parallel into a concurrent dictionary. When a key appears in more
            // than one page, TryAdd keeps whichever copy lands first.
            Parallel.ForEach(GetCacheFiles(file_name), T =>
           {
               var data = File.ReadAllBytes(T);

               var dict = SerializeHelp.ProtobufDeserialize<Dictionary<string, BankCardAttibutionDto>>(data);

               foreach (var kvp in dict)
               {
                   dtos.TryAdd(kvp.Key, kvp.Value);
               }

           });

            // The cache entry is added only when data was read, so a later call tries the disk
            // again. If another thread has added the key first, TryAdd drops this copy.
            if (dtos.Count > 0)
            {
                BankCardAttributionCache.TryAdd(bankcardattrFileName, dtos);
            }
        }

        #endregion
    }
}
