/*
 * Keeps two per-task caches in memory, one of bank card detail records and one of phone detail
 * records, and mirrors each to paged protobuf files under a per-task folder below CacheFiles. The
 * readers fill a task's cache lazily: first from its page files, then from the database through
 * IAnalysisManager if no file data was found, and a database load writes new page files. Every
 * update or delete changes the in-memory dictionary and then rewrites all of that task's page
 * files. The caches are static, so every instance shares them. Before it returns, the bank reader
 * also applies pending open-account add and delete records.
 */
using Castle.Core;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Serializer;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IStartable), IocComponentType.SingletonNotLazy)]
    public class CacheBillStartable : IStartable
    {
        /// <summary>
        /// Phone cache keyed first by task id, then by record Id, so each task holds at most one
        /// record per Id.
        /// </summary>
        static ConcurrentDictionary<string, ConcurrentDictionary<string, PhoneDetailsDto>> PhonBillCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, PhoneDetailsDto>>();

        /// <summary>
        /// Bank cache with the same layout: task id, then record Id; a task may be present with an
        /// empty dictionary, which marks it as already loaded.
        /// </summary>
        static ConcurrentDictionary<string, ConcurrentDictionary<string, BankCardDetailsDto>> BANKBillCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, BankCardDetailsDto>>();
        /// <summary>
        /// Root of the file mirror; each task gets a subfolder named after its task id, holding
        /// files such as "bank_0" and "phone_0".
        /// </summary>
        static string CacheFiles = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CacheFiles");
        string phoneFileName = "phone";
        string bankFileName = "bank";
        /// <summary>
        /// Records per page file and per database page; 250000 records, for example, are split into
        /// files _0, _1 and _2.
        /// </summary>
        int pageSize = 100000;

        /// <summary>
        /// Registered as a singleton that is not lazy, but Start is empty, so nothing is loaded at
        /// startup and each task's cache fills on its first read.
        /// </summary>
        public void Start()
        {


        }

        public void Stop()
        {
        }

        #region 银行卡

        //建立文件缓存
        private string GetTaskCacheFile(string taskId, string name)
        {
            // Only the folder is created here; the returned path has no page suffix and serves as
            // a prefix for the "_page" files.
            string taskCachedPath = Path.Combine(CacheFiles, taskId);
            string filePath = Path.Combine(taskCachedPath, name);
            if (!Directory.Exists(taskCachedPath))
            {
                Directory.CreateDirectory(taskCachedPath);
            }
            return filePath;
        }

        private List<string> GetCacheFiles(string name)
        {
            // Matches by file-name prefix within the folder, so the prefix ".../task/bank" returns
            // bank_0, bank_1 and any other file whose name starts with "bank".
            List<string> files = Directory.GetFiles(Path.GetDirectoryName(name)).Where(T => Path.GetFileName(T).StartsWith(Path.GetFileName(name))).ToList();
            return files;
        }

        private void DeleteCacheFile(string name)
        {
            // Removes every page of the given prefix, so a rewrite cannot leave behind old pages
            // from an earlier, larger record set.
            List<string> files = GetCacheFiles(name);
            if (files != null)
            {
                foreach (string item in files)
                {
                    File.Delete(item);
                }
            }
        }

        /// <summary>
        /// Upserts by Id, where the last item with a given Id wins, and then rewrites all of the
        /// task's bank files from the whole dictionary, not just the changed items.
        /// </summary>
        public void UpdateBankBills(string taskId, List<BankCardDetailsDto> banks)
        {
            ConcurrentDictionary<string, BankCardDetailsDto> bankCardDetailsDto = null;
            if (!BANKBillCache.TryGetValue(taskId, out bankCardDetailsDto))
            {
                // If another thread added the task first, the instance it stored is used.
                bankCardDetailsDto = BANKBillCache.GetOrAdd(taskId, new ConcurrentDictionary<string, BankCardDetailsDto>());
            }
            if (bankCardDetailsDto == null)
            {
                bankCardDetailsDto = new ConcurrentDictionary<string, BankCardDetailsDto>();
            }
            foreach (var item in banks)
            {
                bankCardDetailsDto.AddOrUpdate(item.Id, item, (k, o) =>
                {
                    return item;
                });
            }
            // Every update serializes the complete task dictionary again, so its cost grows with
            // the task's size, not with the number of changed items.
            GenereteBankBillCacheFile(taskId, bankCardDetailsDto);
        }

        /// <summary>
        /// If the task is not in memory, its bank files are removed whatever ids are passed; an
        /// empty id list drops the whole task from memory and from disk.
        /// </summary>
        public void DeleteBankBills(string taskId, List<string> billIds)
        {
            ConcurrentDictionary<string, BankCardDetailsDto> bills = null;
            if (!BANKBillCache.TryGetValue(taskId, out bills))
            {
                string taskCachedPath = GetTaskCacheFile(taskId, bankFileName);
                DeleteCacheFile(taskCachedPath);
                return;
            }
            // An empty list means "clear the task", not "remove nothing".
            if (billIds.Count == 0)
            {
                BANKBillCache.TryRemove(taskId, out bills);
                string taskCachedPath = GetTaskCacheFile(taskId, bankFileName);
                DeleteCacheFile(taskCachedPath);
                return;
            }
            if (bills == null || bills.Count == 0)
            {
                return;
            }

            BankCardDetailsDto bank = null;
            foreach (string id in billIds)
            {
                bills.TryRemove(id, out bank);
            }
            // The dictionary was changed in place; this puts the same instance back in case the
            // task entry was removed concurrently.
            BANKBillCache.AddOrUpdate(taskId, bills, (T, O) =>
            {
                return bills;
            });
            GenereteBankBillCacheFile(taskId, bills);
        }

        private void GenereteBankBillCacheFile(string taskId, ConcurrentDictionary<string, BankCardDetailsDto> bills)
        {
            string taskCachedPath = GetTaskCacheFile(taskId, bankFileName);
            // Old pages are deleted first; if there are no records, no file is written, and a
            // later file load then finds nothing and falls through to the database.
            DeleteCacheFile(taskCachedPath);
            if (bills.Count == 0)
            {
                return;
            }
            // Integer division plus one: 250000 records give 3 pages (100000, 100000, 50000), and
            // an exact 200000 also gives 3, the last one an empty dictionary.
            int pages = bills.Count / pageSize + 1;
            for (int i = 0; i < pages; i++)
            {
                int page = i;

                // Each page is a plain Dictionary keyed by record Id, the shape that the loaders
                // deserialize.
                byte[] arr = SerializeHelp.ProtobufSerializer(bills.Skip(page * pageSize)
                    .Take(pageSize)
                    .ToDictionary(K => K.Key, V => V.Value));
                // The file name is the prefix plus "_" and the page index, for example
                // ".../task1/bank_0".
                File.WriteAllBytes(string.Format("{0}_{1}", taskCachedPath, page), arr);
            }
        }

        /// <summary>
        /// 获取任务下所有银行账单
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private void LoadFileBankCache(string taskId)
        {

            ConcurrentDictionary<string, BankCardDetailsDto> bills = null;
            // A task that is already cached, even with an empty dictionary, is never reloaded from
            // disk.
            if (BANKBillCache.TryGetValue(taskId, out bills))
            {
                return;
            }
            bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
            string taskCachedPath = GetTaskCacheFile(taskId, bankFileName);
            var files = GetCacheFiles(taskCachedPath);
            // Pages are read in parallel into a concurrent dictionary; TryAdd keeps the first
            // value seen if two pages hold the same Id.
            Parallel.ForEach(files, (T) =>
                {
                    byte[] arr = File.ReadAllBytes(T);
                    var result = SerializeHelp.ProtobufDeserialize<Dictionary<string, BankCardDetailsDto>>(arr);
                    foreach (var item in result)
                    {
                        bills.TryAdd(item.Key, item.Value);
                    }
                });
            // An empty result is not cached, so the database loader that follows still runs for
            // this task.
            if (bills.Count > 0)
            {
                BANKBillCache.TryAdd(taskId, bills);
            }
        }

        private List<string> LoadFileBankCache2(string taskId)
        {
            Dictionary<string, List<string>> files = new Dictionary<string, List<string>>();
            string id = taskId;
            // Searches recursively for folders whose name starts with taskId, so "12" also matches
            // "123" and "12x"; the CacheFiles folder must exist, or Directory.GetDirectories
            // throws.
            string[] allfiles = Directory.GetDirectories(CacheFiles, id + "*", SearchOption.AllDirectories);
            if (allfiles != null)
            {
                foreach (string item in allfiles)
                {
                    string dirname = Path.GetFileName(item);
                    var filstemp = Directory.GetFiles(item).Where(T => Path.GetFileName(T).StartsWith(Path.GetFileName(bankFileName))).ToList();
                    // Folders with the same name at different depths are merged under one key.
                    if (!files.ContainsKey(dirname))
                    {
                        files.Add(dirname, filstemp);
                    }
                    else
                    {
                        files[dirname].AddRange(filstemp);
                    }

                }
            }

            foreach (var item in files)
            {
                ConcurrentDictionary<string, BankCardDetailsDto> bills = null;
                // Tasks already in memory keep their cached data; only missing tasks are read from
                // their files.
                if (!BANKBillCache.TryGetValue(item.Key, out bills))
                {
                    bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
                    Parallel.ForEach(item.Value, (T) =>
                    {
                        byte[] arr = File.ReadAllBytes(T);
                        var tempresult = SerializeHelp.ProtobufDeserialize<Dictionary<string, BankCardDetailsDto>>(arr);
                        foreach (var i in tempresult)
                        {
                            bills.TryAdd(i.Key, i.Value);
                        }
                    });
                    if (bills.Count > 0)
                    {
                        BANKBillCache.TryAdd(item.Key, bills);
                    }
                }
            }
            // Returns every matched folder name, including folders with no bank files or no
            // records, which the caller then simply skips.
            return files.Keys.ToList();
        }

        /// <summary>
        /// 获取任务下所有银行账单
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private void LoadDatabaseBank(string taskId)
        {
            ConcurrentDictionary<string, BankCardDetailsDto> bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
            // The dictionary created on the line above is replaced by TryGetValue; an existing
            // entry ends the load.
            if (BANKBillCache.TryGetValue(taskId, out bills))
            {
                return;
            }
            IAnalysisManager analysisManager = Container.Resolve<IAnalysisManager>();
            var bankList = Container.Resolve<IBankDataManager>().GetTaskBankCardList(taskId);
            // Only followed cards are passed on, one per AccountNumber, keeping the first card of
            // each group.
            var masterBankCardListTemp = bankList.Where(a => a.IsFollow == (int)IsFollow.Follow).GroupBy(T => T.AccountNumber).ToDictionary(K => K.Key, V => V.FirstOrDefault());

            // Pages are 1-based; the returned Count is compared with pageSize to decide whether
            // more pages exist, so it is read as the total row count.
            var bankData = analysisManager.GetAllBankData(taskId, masterBankCardListTemp, 1, pageSize);
            if (bankData != null && bankData.Count > 0)
            {
                List<BankCardDetailsDto> bankCardDetailsList = new List<BankCardDetailsDto>();
                bankCardDetailsList.AddRange(bankData.Data);
                //循环获取所有数据
                if (bankData.Count > pageSize)
                {
                    // With Count 250000, page is 3, and the loop fetches pages 2 and 3 after page
                    // 1.
                    int page = bankData.Count / pageSize + 1;
                    for (int i = 1; i < page; i++)
                    {

                        bankData = analysisManager.GetAllBankData(taskId, masterBankCardListTemp, i + 1, pageSize);
                        bankCardDetailsList.AddRange(bankData.Data);

                    }
                }
                // Stores the records and writes the page files, so the next cold start loads from
                // disk instead of the database.
                UpdateBankBills(taskId, bankCardDetailsList);
            }
            else
            {
                // An empty entry marks the task as loaded, so later reads neither query the
                // database again nor recurse without end.
                BANKBillCache.TryAdd(taskId, new ConcurrentDictionary<string, BankCardDetailsDto>());
            }
        }
        

        private List<OpenAccountDataDto> GetInsertOpenAccount(string taskId)
        {
            // Reads pending records of accounts added for this task, stored through
            // DataToFileHelper under "OpenAccount".
            List<OpenAccountDataDto> list = DataToFileHelper.ReadFiles<OpenAccountDataDto>("OpenAccount", "addopenaccount", taskId);
            return list;
        }

        private List<OpenAccountDataDto> GetDeleteOpenAccount(string taskId)
        {
            List<OpenAccountDataDto> list = DataToFileHelper.ReadFiles<OpenAccountDataDto>("OpenAccount", "deleteopenaccount", taskId);
            return list;
        }

        /// <summary>
        /// Returns only records with IsRepeat 0; a null or empty taskId returns null.
        /// </summary>
        public List<BankCardDetailsDto> GetTaskAllBANKBills(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                return null;
            }
            ICommonManager commonManager = Container.Resolve<ICommonManager>();

            ConcurrentDictionary<string, BankCardDetailsDto> bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
            // When the task is cached, pending open-account changes are applied before reading;
            // otherwise the else branch loads the task and calls again once.
            if (BANKBillCache.TryGetValue(taskId, out bills) && bills != null)
            {
                try
                {
                    // 重置资金账户的台账信息
                    string resetAccountLedger = DataToFileHelper.GetCacheFilePath("OpenAccount", "", taskId);

                    // 哪些账户是新加的
                    List<OpenAccountDataDto> addaccountlist = GetInsertOpenAccount(taskId);
                    if (addaccountlist != null && addaccountlist.Any())
                    {
                        // Collects the non-blank Account and BankCardNumber values of the added
                        // records; Distinct is needed because ToDictionary throws on duplicate
                        // keys.
                        var accountnolist = addaccountlist.Where(t=>!StringHelper.IsNullOrEmptyOrWhiteSpace(t.Account)).Select(t => t.Account).Concat(addaccountlist.Where(t => !StringHelper.IsNullOrEmptyOrWhiteSpace(t.BankCardNumber)).Select(t => t.BankCardNumber));
                        var insertDic = accountnolist.Distinct().ToDictionary(T => T, V => V);
                        // A record matches if its account, card or counterpart number is in the
                        // set; null fields are looked up as "" because ContainsKey throws on a
                        // null key.
                        var bank = bills.Values.Where(t => insertDic.ContainsKey(t.AccountNumber ?? "") || insertDic.ContainsKey(t.BankCardNumber ?? "") || insertDic.ContainsKey(t.OtherAccountNumber ?? ""))
                            .ToList();
                        if (bank != null && bank.Any())
                        {
                            Parallel.ForEach(bank, item =>
                            {
                            });
                            commonManager.SetBankAccountInfo(taskId, bank, null);
                            // Persists the matched records to memory and files, and then removes
                            // the pending add file so the same changes are not applied on every
                            // read.
                            UpdateBankBills(taskId, bank);
                            DataToFileHelper.DeleteCacheFile("OpenAccount", "addopenaccount", taskId);
                        }
                    }
                    // 哪些账户是要删除的
                    List<OpenAccountDataDto> deleteaccountlist = GetDeleteOpenAccount(taskId);
                    if (deleteaccountlist != null && deleteaccountlist.Any())
                    {
                        var accountnolist = deleteaccountlist.Where(t => !StringHelper.IsNullOrEmptyOrWhiteSpace(t.Account)).Select(t => t.Account)
                            .Concat(deleteaccountlist.Where(t => !StringHelper.IsNullOrEmptyOrWhiteSpace(t.BankCardNumber)).Select(t => t.BankCardNumber));
                        var delDic = accountnolist.Distinct().ToDictionary(T => T, V => V);
                        var bank = bills.Values.Where(t => delDic.ContainsKey(t.AccountNumber ?? "") || delDic.ContainsKey(t.BankCardNumber ?? "") || delDic.ContainsKey(t.OtherAccountNumber ?? ""))
                            .ToList();
                        if (bank != null && bank.Any())
                        {
                            IAnalysisManager analysisManager = Container.Resolve<IAnalysisManager>();
                            var ids = bank.Select(t => t.Id).ToList();
                            // Ids are sent in batches of 1000: 2500 ids give Ceiling(2.5) = 3
                            // calls with 1000, 1000 and 500 ids.
                            int pages = (int)Math.Ceiling(ids.Count / (double)1000);
                            List<ModifyBankDataDto> mlist = new List<ModifyBankDataDto>();
                            for (int i = 0; i < pages; i++)
                            {
                                var idstep = ids.Skip(i * 1000).Take(1000).ToList();
                                var masterAccountInfoList = analysisManager.GetMasterAccountByFilter(taskId, idstep);
                                if (masterAccountInfoList != null && masterAccountInfoList.Any())
                                {
                                    mlist.AddRange(masterAccountInfoList);
                                }
                            }
                            // ToDictionary requires each Id to appear only once in mlist; it is
                            // keyed by record Id for the lookup below.
                            var orgDic = mlist.Distinct().ToDictionary(T => T.Id, V => V);
                            commonManager.SetBankAccountInfo(taskId, bank, null);

                            Parallel.ForEach(bank, (item) =>
                            {
                                ModifyBankDataDto modify = null;
                                // Only records whose account or card number equals a delete entry
                                // get MasterAccount from the database result; records with no
                                // database row keep their value.
                                var exi = deleteaccountlist.Where(t => t.Account == item.AccountNumber || t.BankCardNumber == item.BankCardNumber).FirstOrDefault();
                                if (exi != null)
                                {
                                    if (orgDic.TryGetValue(item.Id, out modify))
                                    {
                                        item.MasterAccount = modify.MasterAccount;
                                    }
                                }
                            });
                            // Persists the changed records, then removes the pending delete file.
                            UpdateBankBills(taskId, bank);
                            DataToFileHelper.DeleteCacheFile("OpenAccount", "deleteopenaccount", taskId);
                        }
                    }
                    // 最后删除资金账户的文件目录
                    DataToFileHelper.DeleteDir(resetAccountLedger);
                }
                catch (Exception ex)
                {
                    // A failure is only logged; the cached records are still returned below,
                    // possibly with part of the changes applied.
                    LogLocalFactory.LogError("更新资金开户信息出错", ex);
                }

                return bills.Values.Where(t => t.IsRepeat == 0).ToList();

            }
            else
            {
                // Files are read first; LoadDatabaseBank returns at once if the file load cached
                // anything, and it always leaves an entry, so the recursive call takes the cached
                // branch.
                LoadFileBankCache(taskId);
                LoadDatabaseBank(taskId);
                return GetTaskAllBANKBills(taskId);
            }

        }

        /// <summary>
        /// Returns the records with IsRepeat 1 and loads the task the same way as
        /// GetTaskAllBANKBills, but applies no open-account changes.
        /// </summary>
        public List<BankCardDetailsDto> GetTaskAllRepeatBills(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                return null;
            }
            ConcurrentDictionary<string, BankCardDetailsDto> bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
            if (BANKBillCache.TryGetValue(taskId, out bills) && bills != null)
            {
                return bills.Values.Where(t => t.IsRepeat == 1).ToList();
            }
            else
            {
                LoadFileBankCache(taskId);
                LoadDatabaseBank(taskId);
                return GetTaskAllRepeatBills(taskId);
            }
        }

        public void UpdateBankBillIsReapt(string taskId, List<string> ids, int isreapt)
        {
            // The source list holds only IsRepeat 0 records, so ids of records already marked 1
            // are not found and stay unchanged.
            var bankinfo = GetTaskAllBANKBills(taskId);
            if (bankinfo != null && bankinfo.Count > 0)
            {
                // Keys by id for fast membership; duplicate ids in the argument make ToDictionary
                // throw.
                var dict = ids.ToDictionary<string, string>(t => t);
                bankinfo = bankinfo.Where(t => dict.ContainsKey(t.Id)).ToList();
                if (bankinfo != null && bankinfo.Count > 0)
                {
                    foreach (var item in bankinfo)
                    {
                        // The records are changed in the list and then written back through
                        // UpdateBankBills, which also rewrites the task's files.
                        item.IsRepeat = isreapt;
                    }
                    UpdateBankBills(taskId, bankinfo);
                }
            }
        }

        /// <summary>
        /// Returns all records, repeats included, of every cached folder whose name starts with
        /// taskId, keyed by folder name; it reads only files, never the database.
        /// </summary>
        public Dictionary<string, List<BankCardDetailsDto>> GetTaskAllBANKBills2(string taskId)
        {
            Dictionary<string, List<BankCardDetailsDto>> result = new Dictionary<string, List<BankCardDetailsDto>>();
            List<string> keys = LoadFileBankCache2(taskId);
            ConcurrentDictionary<string, BankCardDetailsDto> bills = new ConcurrentDictionary<string, BankCardDetailsDto>();
            foreach (var item in keys)
            {
                if (BANKBillCache.TryGetValue(item, out bills))
                {
                    if (bills != null)
                    {
                        result.Add(item, bills.Values.ToList());
                    }
                }
            }
            return result;
        }

        public void UpdateBankCardDetailsCacheFlag(string taskId, List<string> IdList, string content)
        {
            // Runs the same open-account handling as any other read, and only IsRepeat 0 records
            // can get the flag.
            var bankinfo = GetTaskAllBANKBills(taskId);
            if (bankinfo != null && bankinfo.Count > 0)
            {
                var dict = IdList.ToDictionary<string, string>(t => t);
                bankinfo = bankinfo.Where(t => dict.ContainsKey(t.Id)).ToList();
                if (bankinfo != null && bankinfo.Count > 0)
                {
                    foreach (var item in bankinfo)
                    {
                        item.Flag = content;
                    }
                    UpdateBankBills(taskId, bankinfo);
                }
            }
        }

        #endregion

        #region 电话
        /// <summary>
        /// Same upsert and full file rewrite as UpdateBankBills, for phone records.
        /// </summary>
        public void UpdatePhonBills(string taskId, List<PhoneDetailsDto> banks)
        {
            ConcurrentDictionary<string, PhoneDetailsDto> bankCardDetailsDto = new ConcurrentDictionary<string, PhoneDetailsDto>();
            if (!PhonBillCache.TryGetValue(taskId, out bankCardDetailsDto))
            {
                //为空新增
                // If another thread added the task first, the instance it stored is used.
                bankCardDetailsDto = PhonBillCache.GetOrAdd(taskId, new ConcurrentDictionary<string, PhoneDetailsDto>());
            }
            foreach (var item in banks)
            {
                bankCardDetailsDto.AddOrUpdate(item.Id, item, (k, o) =>
                {
                    return item;
                });
            }
            GeneretePhonBillCacheFile(taskId, bankCardDetailsDto);
        }

        public void UpdatePhoneDetailsCacheFlag(string taskId, List<string> IdList, string content)
        {
            // Unlike the bank variant, every phone record of the task can be flagged, because the
            // phone reader applies no IsRepeat filter.
            var phoneinfos = GetTaskAllPhonBills(taskId);
            if (phoneinfos != null && phoneinfos.Count > 0)
            {
                var dict = IdList.ToDictionary<string, string>(t => t);
                phoneinfos = phoneinfos.Where(t => dict.ContainsKey(t.Id)).ToList();
                if (phoneinfos != null && phoneinfos.Count > 0)
                {
                    foreach (var item in phoneinfos)
                    {
                        item.Flag = content;
                    }
                    UpdatePhonBills(taskId, phoneinfos);
                }
            }
        }

        /// <summary>
        /// Same rules as DeleteBankBills: if the task is not in memory, its phone files are
        /// removed; an empty list clears the whole task.
        /// </summary>
        public void DeletePhonBills(string taskId, List<string> billIds)
        {
            ConcurrentDictionary<string, PhoneDetailsDto> bills = null;
            if (!PhonBillCache.TryGetValue(taskId, out bills))
            {
                string taskCachedPath = GetTaskCacheFile(taskId, phoneFileName);
                DeleteCacheFile(taskCachedPath);
                return;
            }

            if (billIds.Count == 0)
            {
                PhonBillCache.TryRemove(taskId, out bills);
                string taskCachedPath = GetTaskCacheFile(taskId, phoneFileName);
                DeleteCacheFile(taskCachedPath);
                return;
            }
            if (bills == null || bills.Count == 0)
            {
                return;
            }
            PhoneDetailsDto bank = null;
            foreach (string id in billIds)
            {
                bills.TryRemove(id, out bank);
            }
            PhonBillCache.AddOrUpdate(taskId, bills, (T, O) =>
             {
                 return bills;
             });
            GeneretePhonBillCacheFile(taskId, bills);
        }

        private void GeneretePhonBillCacheFile(string taskId, ConcurrentDictionary<string, PhoneDetailsDto> bills)
        {
            string taskCachedPath = GetTaskCacheFile(taskId, phoneFileName);
            DeleteCacheFile(taskCachedPath);
            if (bills.Count == 0)
            {
                return;
            }
            // Same paging as the bank files: Count / pageSize + 1 files named "phone_0", "phone_1"
            // and so on.
            int pages = bills.Count / pageSize + 1;

            for (int i = 0; i < pages; i++)
            {
                int page = i;

                byte[] arr = SerializeHelp.ProtobufSerializer(bills.Skip(page * pageSize)
                    .Take(pageSize)
                    .ToDictionary(K => K.Key, V => V.Value));
                File.WriteAllBytes(string.Format("{0}_{1}", taskCachedPath, page), arr);
            }
        }

        /// <summary>
        /// 获取任务下所有通话账单
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private void LoadFilePhoneBillCache(string taskId)
        {

            ConcurrentDictionary<string, PhoneDetailsDto> bills = null;
            // A cached task, empty or not, is not read again from disk.
            if (PhonBillCache.TryGetValue(taskId, out bills))
            {
                return;
            }
            bills = new ConcurrentDictionary<string, PhoneDetailsDto>();
            string taskCachedPath = GetTaskCacheFile(taskId, phoneFileName);
            var files = GetCacheFiles(taskCachedPath);
            Parallel.ForEach(files, (T) =>
            {
                byte[] arr = File.ReadAllBytes(T);
                var result = SerializeHelp.ProtobufDeserialize<Dictionary<string, PhoneDetailsDto>>(arr);
                foreach (var item in result)
                {
                    bills.TryAdd(item.Key, item.Value);
                }
            });
            // Nothing is cached when the files hold no records, so LoadDatabasePhoneBill still
            // queries.
            if (bills.Count > 0)
            {
                PhonBillCache.TryAdd(taskId, bills);
            }
        }

        /// <summary>
        /// 获取任务下所有通话账单
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private List<string> LoadFilePhonBillCache2(string taskId)
        {
            Dictionary<string, List<string>> files = new Dictionary<string, List<string>>();
            string id = taskId;
            // Same prefix folder search as LoadFileBankCache2, but it collects files that start
            // with "phone".
            string[] allfiles = Directory.GetDirectories(CacheFiles, id + "*", SearchOption.AllDirectories);
            if (allfiles != null)
            {
                foreach (string item in allfiles)
                {
                    string dirname = Path.GetFileName(item);
                    var filstemp = Directory.GetFiles(item).Where(T => Path.GetFileName(T).StartsWith(Path.GetFileName(phoneFileName))).ToList();
                    if (!files.ContainsKey(dirname))
                    {
                        files.Add(dirname, filstemp);
                    }
                    else
                    {
                        files[dirname].AddRange(filstemp);
                    }

                }
            }

            foreach (var item in files)
            {
                ConcurrentDictionary<string, PhoneDetailsDto> bills = null;
                if (!PhonBillCache.TryGetValue(item.Key, out bills))
                {
                    bills = new ConcurrentDictionary<string, PhoneDetailsDto>();
                    Parallel.ForEach(item.Value, (T) =>
                    {
                        byte[] arr = File.ReadAllBytes(T);
                        var tempresult = SerializeHelp.ProtobufDeserialize<Dictionary<string, PhoneDetailsDto>>(arr);
                        foreach (var i in tempresult)
                        {
                            bills.TryAdd(i.Key, i.Value);
                        }
                    });
                    if (bills.Count > 0)
                    {
                        PhonBillCache.TryAdd(item.Key, bills);
                    }
                }
            }
            // Matched folder names are returned even when no phone records were loaded for them.
            return files.Keys.ToList();
        }


        /// <summary>
        /// 将数据库中的数据载入到缓存中
        /// </summary>
        /// <param name="taskId"></param>
        private void LoadDatabasePhoneBill(string taskId)
        {
            ConcurrentDictionary<string, PhoneDetailsDto> phoneCardDetailsDto = new ConcurrentDictionary<string, PhoneDetailsDto>();
            // A cached task ends the load; the new dictionary above is only replaced by the out
            // value.
            if (PhonBillCache.TryGetValue(taskId, out phoneCardDetailsDto))
            {
                return;
            }
            IAnalysisManager analysisManager = Container.Resolve<IAnalysisManager>();
            // Phone data is fetched for the whole task without an account filter, with the same
            // 1-based paging as the bank load.
            var phonedetails = analysisManager.GetAllPhoneData(taskId, 1, pageSize);
            if (phonedetails != null && phonedetails.Count > 0)
            {
                List<PhoneDetailsDto> phoneCardDetailsList = new List<PhoneDetailsDto>();
                phoneCardDetailsList.AddRange(phonedetails.Data);
                //循环获取所有数据
                if (phonedetails.Count > pageSize)
                {
                    // With Count 250000, pages 2 and 3 are fetched after page 1.
                    int page = phonedetails.Count / pageSize + 1;
                    for (int i = 1; i < page; i++)
                    {
                        phonedetails = analysisManager.GetAllPhoneData(taskId, i + 1, pageSize);
                        phoneCardDetailsList.AddRange(phonedetails.Data);
                    }
                }

                UpdatePhonBills(taskId, phoneCardDetailsList);
            }
            else
            {
                // Caches an empty entry so later reads take the cached path without querying
                // again.
                PhonBillCache.TryAdd(taskId, new ConcurrentDictionary<string, PhoneDetailsDto>());
            }
        }

        /// <summary>
        /// 将数据库中的通话记录更新到缓存
        /// </summary>
        /// <param name="taskId"></param>
        public void UpdateDatabasePhonBill(string taskId)
        {
            IAnalysisManager analysisManager = Container.Resolve<IAnalysisManager>();
            // Loads all phone details for the task in one call, without paging, and maps them to
            // the cache type.
            var phonedetails = analysisManager.GetPhoneDetailsList(taskId, null);
            if (phonedetails != null && phonedetails.Count > 0)
            {
                List<PhoneDetailsDto> phoneCardDetailsList = new List<PhoneDetailsDto>();
                phoneCardDetailsList = AutoMapperHelper.MapToList<PhoneDetailsDto>(phonedetails);

                // Merges into the cache: records returned here are added or replaced, and cached
                // records missing from the result stay in place.
                UpdatePhonBills(taskId, phoneCardDetailsList);
            }
            else
            {
                // TryAdd does nothing if the task is already cached, so an existing cache is kept
                // when the database returns nothing.
                PhonBillCache.TryAdd(taskId, new ConcurrentDictionary<string, PhoneDetailsDto>());
            }
        }

        /// <summary>
        /// Unlike the bank reader, there is no taskId check here; a null id fails in Path.Combine
        /// before the cache is read.
        /// </summary>
        public List<PhoneDetailsDto> GetTaskAllPhonBills(string taskId)
        {
            LoadFilePhoneBillCache(taskId);
            // Both loaders return early once the task is cached, so at most one source fills it;
            // LoadDatabasePhoneBill always leaves an entry unless it throws.
            LoadDatabasePhoneBill(taskId);
            ConcurrentDictionary<string, PhoneDetailsDto> bills = new ConcurrentDictionary<string, PhoneDetailsDto>();
            if (PhonBillCache.TryGetValue(taskId, out bills))
            {
                if (bills != null)
                {
                    return bills.Values.ToList();
                }
            }
            else
            {
                return null;

            }
            return null;
        }

        #endregion

        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="taskId"></param>
        internal void RemoveBank(string taskId)
        {
            // Drops both caches for the task and then deletes its whole folder, bank and phone
            // pages alike; the next read rebuilds it from the database.
            ConcurrentDictionary<string, BankCardDetailsDto> bills;
            BANKBillCache.TryRemove(taskId, out bills);
            ConcurrentDictionary<string, PhoneDetailsDto> phonebills;
            PhonBillCache.TryRemove(taskId, out phonebills);
            string taskCachedPath = Path.Combine(CacheFiles, taskId);
            if (Directory.Exists(taskCachedPath))
            {
                //先删除目录文件夹
                Directory.Delete(taskCachedPath, true);
            }


        }
    }
}
