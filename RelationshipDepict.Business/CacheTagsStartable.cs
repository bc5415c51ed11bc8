/*
 * Builds tag title entries for bank account and card numbers found in a batch of bank card detail
 * rows, and imports those not already tagged for the task. AddTagHandle gathers distinct account
 * numbers, card numbers and counterpart account numbers. It skips values the tag manager already
 * returns or that are already queued, and picks each entry's title id from the holder's name
 * through ConvertName. Only the BILL type produces entries, and Start and Stop do nothing.
 */
using Castle.Core;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IStartable), IocComponentType.Singletion, Miverio.IA.Infrastructure.Core.Ioc.LifeStyle.Singleton)]
    public class CacheTagsStartable : IStartable
    {
        private IMysqlDb _dbContext;
        private IBusinessTagManager _tagManager;
        public CacheTagsStartable(IMysqlDb dbContext, IBusinessTagManager tagManager)
        {
            _dbContext = dbContext;
            _tagManager = tagManager;
        }
        public void Start()
        {

        }

        public void Stop()
        {

        }
        /// <summary>
        /// Returns 0 only for a null or empty batch; any other call returns 1, whatever the type
        /// and whether or not anything was imported.
        /// </summary>
        public int AddTagHandle(int type, string taskId, string creator, List<BankCardDetailsDto> inserts)
        {
            if (inserts == null || inserts.Count == 0) { return 0; }


            // Account numbers and card numbers need a non-blank account name, while counterpart
            // numbers below need only the number itself; each group keeps its first row.
            var nameDic = inserts.Where(t => !t.AccountName.IsNullOrEmptyOrWhiteSpace() && !t.AccountNumber.IsNullOrEmptyOrWhiteSpace())
                .GroupBy(t => t.AccountNumber).ToDictionary(T => T.Key, V => V.FirstOrDefault()).ToList();
            var bankCardDic = inserts.Where(t => !t.AccountName.IsNullOrEmptyOrWhiteSpace() && !t.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
                .GroupBy(t => t.BankCardNumber).ToDictionary(T => T.Key, V => V.FirstOrDefault()).ToList();
            var otherBankCardDic = inserts.Where(t => !t.OtherAccountNumber.IsNullOrEmptyOrWhiteSpace())
                .GroupBy(t => t.OtherAccountNumber).ToDictionary(T => T.Key, V => V.FirstOrDefault()).ToList();

            // Card numbers come first in the sequence, but Parallel.ForEach gives no order, so
            // when a value is both a card and an account number, which row's name sets the title
            // is not fixed.
            IEnumerable<KeyValuePair<string, BankCardDetailsDto>> dto = bankCardDic.Concat(nameDic);

            switch (type)
            {
                case (int)CacheTagModel.BILL:
                    ConcurrentDictionary<string, TagTitleAplyDto> dicValue = new ConcurrentDictionary<string, TagTitleAplyDto>();
                    // Values already tagged for this task and object type are loaded into a set,
                    // so they are never imported again.
                    Dictionary<string, string> sysDic = _tagManager.GetBusTagValues(taskId, 1, (int)ObjectTypes.银行账号).ToDictionary(T => T, V => V);
                    var dictonarySysValue = new ConcurrentDictionary<string, string>(sysDic);

                    Parallel.ForEach(dto, item =>
                    {
                        TagTitleAplyDto aplyDto = null;
                        // The check and the later AddOrUpdate are separate steps, so two threads
                        // handling the same key can both pass it; the update delegate then keeps
                        // the last model written.
                        if (dicValue.TryGetValue(item.Key, out aplyDto)) { return; }
                        if(dictonarySysValue.ContainsKey(item.Key)) { return;}
                        TagTitleAplyDto model = new TagTitleAplyDto();
                        model.BusType = 0;
                        model.Creater = creator;
                        model.Id = ConvertName(item.Value?.AccountName);
                        model.TitleType = 1;
                        model.ObjectType = (int)ObjectTypes.银行账号;
                        model.TaskId = taskId;
                        model.TagValue = item.Key;
                        dicValue.AddOrUpdate(item.Key, model, (k, o) => { return model; });
                    });
                    // This second pass starts only after the first finishes, so a counterpart
                    // number that matches an own account or card number keeps the entry built from
                    // the holder's name.
                    Parallel.ForEach(otherBankCardDic, item =>
                    {
                        TagTitleAplyDto aplyDto = null;
                        if (dicValue.TryGetValue(item.Key, out aplyDto)) { return; }
                        if (dictonarySysValue.ContainsKey(item.Key)) { return; }
                        TagTitleAplyDto model = new TagTitleAplyDto();
                        model.BusType = 0;
                        model.Creater = creator;
                        model.Id = ConvertName(item.Value?.OtherAccountName);
                        model.TitleType = 1;
                        model.ObjectType = (int)ObjectTypes.银行账号;
                        model.TaskId = taskId;
                        model.TagValue = item.Key;
                        dicValue.AddOrUpdate(item.Key, model, (k, o) => { return model; });
                    });
                    // Imports in one call, and only when at least one new entry was built.
                    if (dicValue.Values != null && dicValue.Values.Count() > 0)
                    {
                        _tagManager.ImportTitleAplyList(dicValue.Values.ToList());
                    }
                    break;
                case 2:
                    break;
            }
            return 1;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match wins: a keyword from the list, then the
        /// word in the else-if branch, then a length of 2 to 6, then blank, and otherwise the
        /// default id. A name of two spaces has length 2, so it takes the length branch and never
        /// reaches the blank check. A one-character name falls through to the default.
        /// </summary>
        private string ConvertName(string name)
        {
            // A null name becomes empty, so the Contains and Length checks below never receive
            // null.
            name = name ?? string.Empty;

            // 支付机构、财务公司、公司、个人
            List<string> format = new List<string>();
            format.Add("支付");
            format.Add("金融");
            format.Add("财付通");
            format.Add("唯品会");
            format.Add("京东");
            format.Add("花呗");

            string title = "fcea0ff9-d3cc-11eb-89dd-6c4b901b54b2";
            if (format.Any(t => name.Contains(t)))
            {
                title = "8f3cadd8-d35e-4e36-8b54-6fe254c3daba";
            }
            else if (name.Contains("公司"))
            {
                title = "2e7919e7-064c-421f-a27d-b68f61a00da0";
            }
            else if (name.Length >= 2 && name.Length <= 6)
            {
                title = "200859ec-d3cd-11eb-89dd-6c4b901b54b2";
            }
            else if (name.IsNullOrEmptyOrWhiteSpace())
            {
                title = "c1669aed-ea8c-11eb-902b-002324eecd67";
            }
            return title;
        }
    }
}
