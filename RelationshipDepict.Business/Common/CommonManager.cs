using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;

namespace RelationshipDepict.Business.Common
{
    [IocRegisterAttribute(typeof(ICommonManager), Miverio.IA.Infrastructure.Core.IocComponentType.All, LifeStyle.InstancePerCallContext)]
    public class CommonManager : ICommonManager
    {
        private IPhoneDataManager _phoneDataManager;
        private CachePhoneUserInfo _cachePhoneUser;
        private CacheBankCardUserInfoStartable _cacheAccount;

        public CommonManager(IPhoneDataManager phoneDataManager, CachePhoneUserInfo cachePhoneUser, CacheBankCardUserInfoStartable cacheAccount)
        {
            this._phoneDataManager = phoneDataManager;
            this._cachePhoneUser = cachePhoneUser;
            this._cacheAccount = cacheAccount;
        }


        /// <summary>
        /// Fills location fields for each row from the phone-user cache. taskId is not read. A row
        /// whose number is not in the cache keeps its existing location.
        /// </summary>
        public void SetPhoneUserInfo(string taskId, List<PhoneDetailsDto> bankBills)
        {
            foreach(var item in bankBills)
            {
                var tempPhoneNO = _cachePhoneUser.GetPhoneUserInfoDto(item.PhoneNO);
                if (tempPhoneNO != null)
                {
                    // Attribution wins. Province is used only when Attribution is null, empty or
                    // whitespace.
                    item.PhoneNOLocation = StringHelper.IsNullOrEmptyOrWhiteSpace(tempPhoneNO.Attribution) ? tempPhoneNO.Province : tempPhoneNO.Attribution;
                }
                var tempOtherPhoneNO = _cachePhoneUser.GetPhoneUserInfoDto(item.OtherPhoneNO);
                if (tempOtherPhoneNO != null)
                {
                    item.OtherPhoneNOLocation = StringHelper.IsNullOrEmptyOrWhiteSpace(tempOtherPhoneNO.Attribution) ? tempOtherPhoneNO.Province : tempOtherPhoneNO.Attribution;
                }

                // String concatenation treats null as empty, so a null LAC and CID give "-", and a
                // CID alone gives "-1234". The value is only used when Position is blank.
                string position = item.LAC + "-" + item.CID;
                if (StringHelper.IsNullOrEmptyOrWhiteSpace(item.Position))
                {
                    item.Position = position;
                }
            }
        }

        /// <summary>
        /// Copies open-account data onto both sides of each bill. taskId is not read. On a cache
        /// miss the fields are blanked to empty strings rather than left as they were.
        /// </summary>
        public void SetBankAccountInfo(string taskId, List<BankCardDetailsDto> bankBills, Dictionary<string, BankCardDto> bankCardDic)
        {
            
            foreach (var item in bankBills)
            {
                var tempMasterAccount = _cacheAccount.GetBankCardUserInfoDto(item.MasterAccount, "");
                if (tempMasterAccount != null)
                {
                    item.AccountName = tempMasterAccount.AccountName;
                    item.CardNo = tempMasterAccount.CardNo;
                    item.CardType = tempMasterAccount.CardType;
                    item.TradeBankName = tempMasterAccount.BankName;
                    // IsSourceInOpenAccount is true only when the cache hit also has a non-blank
                    // account name.
                    item.IsSourceInOpenAccount = !string.IsNullOrWhiteSpace(item.AccountName);
                }
                else
                {
                    item.IsSourceInOpenAccount = false;
                    item.AccountName = "";
                    item.CardNo = "";
                    item.CardType = "";
                    item.TradeBankName = "";
                }
                // On a cache miss these agent fields become null, unlike the fields above, which
                // become empty strings.
                item.AgencyCardNo = tempMasterAccount?.AgencyCardNo;
                item.AgentName = tempMasterAccount?.AgentName;
                item.AgentPhone = tempMasterAccount?.AgentPhone;
                // AccountNumber must be non-null whenever bankCardDic is given, because
                // ContainsKey throws on a null key.
                if (bankCardDic != null && bankCardDic.ContainsKey(item.AccountNumber))
                {
                    item.BankCardUser = bankCardDic[item.AccountNumber]?.BankCardUser;
                }
                else
                {
                    // Without a dictionary entry the card user falls back to the name taken from
                    // the cache, which may be empty.
                    item.BankCardUser = item.AccountName;
                }

                var tempViceAccount = _cacheAccount.GetBankCardUserInfoDto(item.OtherAccountNumber, "");
                if (tempViceAccount != null)
                {
                    item.OtherCardNo = tempViceAccount?.CardNo;
                    item.OtherCardType = tempViceAccount?.CardType;
                    item.OtherAccountName = tempViceAccount?.AccountName;
                    item.IsOtherInOpenAccount = !string.IsNullOrWhiteSpace(item.OtherAccountName);
                }
                else
                {
                    item.IsOtherInOpenAccount = false;
                    item.OtherCardNo = "";
                    item.OtherCardType = "";
                    item.OtherAccountName = "";
                }
                // The null check keeps ContainsKey from throwing when the other side has no
                // account number.
                if (bankCardDic != null && item.OtherAccountNumber != null && bankCardDic.ContainsKey(item.OtherAccountNumber))
                {
                    item.OtherBankCardUser = bankCardDic[item.OtherAccountNumber]?.BankCardUser;
                }
                else
                {
                    item.OtherBankCardUser = item.OtherAccountName;
                }
            }

        }
    }
}
