/*
 * Runs three kinds of system record, special numbers, bank accounts and phone users, through one
 * round each on the service resolved from the container. In each round a new model is mapped to a
 * DTO and saved, and the returned id reloads the record into a model. One field is then changed
 * and the whole record saved again, and the filtered list must show exactly one row with that id
 * carrying the change. Deletion sits in a finally block so the record is removed even when a check
 * fails, and a last list query confirms the id is gone.
 */
using System;
using System.Linq;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The system screens of RelationshipDepict as the program joins them: the page's model and its add/edit
    /// dialog (BaseInfoEditView) map to and from the DTOs, and the service comes from the container
    /// the start sets up.
    /// </summary>
    public class StartAndSystemTests
    {
        /// <summary>
        /// The container is set up from the assembly of IRelationshipDepict only while
        /// Container.Current is null, so the first test to run initialises it and later ones reuse
        /// it.
        /// </summary>
        private static IRelationshipDepict Service()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            return Container.Resolve<IRelationshipDepict>();
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens and the first ten are appended, so
        /// "95" becomes a 12-character value that keeps each run's number distinct for the list
        /// filter.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void SpecialNumberIsAddedEditedListedAndDeleted()
        {
            var service = Service();
            var number = Unique("95");
            // add dialog: ToDto of a new model
            var id = service.SaveTeFuHaoInfo(new TeFuHaoModel { Number = number, CompanyName = "测试公司", Type = "银行" }.MapToDto());
            Assert.False(string.IsNullOrEmpty(id));
            try
            {
                // edit dialog: reloads the record by id, then saves it whole
                var edit = TeFuHaoModel.MapToModel(service.GetTeFuHaoInfo(id));
                edit.CompanyName = "改名公司";
                service.SaveTeFuHaoInfo(edit.MapToDto());
                // the page's list
                var rows = service.GetTeFuHaoInfoList(number, 0, 50, 1).ConvertAll(TeFuHaoModel.MapToModel);
                // Single with a predicate fails unless exactly one listed row has the saved id,
                // and that row's company name shows the second save changed the record under that
                // id.
                Assert.Equal("改名公司", Assert.Single(rows, r => r.Id == id).CompanyName);
            }
            finally
            {
                Assert.True(service.DeleteTeFuHaoInfo(id));
            }
            // This check runs only if the body and the delete both passed, and it uses the same
            // filter as the list check above.
            Assert.DoesNotContain(service.GetTeFuHaoInfoList(number, 0, 50, 1), r => r.Id == id);
        }

        [Fact]
        public void BankAccountIsAddedEditedListedAndDeleted()
        {
            var service = Service();
            var account = Unique("6222");
            // BankCardNumber gets the same value as Account, and the row's Account is checked
            // after the edit to show the key survived the round trip.
            var id = service.SaveBankAccountInfo(new BankAccountInfoModel { Account = account, BankCardNumber = account, AccountName = "李四", BankName = "测试银行" }.MapToDto());
            Assert.False(string.IsNullOrEmpty(id));
            try
            {
                var edit = BankAccountInfoModel.MapToModel(service.GetBankAccountInfoById(id));
                edit.AccountName = "王五";
                service.SaveBankAccountInfo(edit.MapToDto());
                // the page maps the list with MapTo<BankAccountInfoModel>()
                var rows = service.GetBankAccountInfoList(account, "", 0, 50).ConvertAll(t => t.MapTo<BankAccountInfoModel>());
                var row = Assert.Single(rows, r => r.Id == id);
                Assert.Equal("王五", row.AccountName);
                Assert.Equal(account, row.Account);
            }
            finally
            {
                // Bank accounts are deleted through a list of ids, here holding one.
                Assert.True(service.DeleteBankAccountInfos(new System.Collections.Generic.List<string> { id }));
            }
            Assert.DoesNotContain(service.GetBankAccountInfoList(account, "", 0, 50), r => r.Id == id);
        }

        [Fact]
        public void PhoneUserIsAddedEditedAndDeleted()
        {
            var service = Service();
            var phone = Unique("139");
            var id = service.SavePhoneUserInfo(new PhoneUserInfoModel { Phone = phone, Name = "赵六", Address = "测试路 1 号" }.MapToDto());
            Assert.False(string.IsNullOrEmpty(id));
            try
            {
                var edit = PhoneUserInfoModel.MapToModel(service.GetPhoneUserInfo(id));
                edit.Name = "钱七";
                service.SavePhoneUserInfo(edit.MapToDto());
                var row = Assert.Single(service.GetPhoneUserInfoList(phone, 0, 50).ConvertAll(PhoneUserInfoModel.MapToModel), r => r.Id == id);
                Assert.Equal("钱七", row.Name);
                Assert.Equal(phone, row.Phone);
            }
            finally
            {
                Assert.True(service.DeletePhoneUserInfo(id));
            }
            Assert.DoesNotContain(service.GetPhoneUserInfoList(phone, 0, 50), r => r.Id == id);
        }
    }
}
