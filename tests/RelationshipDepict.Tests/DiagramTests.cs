/*
 * Covers the diagram's models without WPF or a database. ModelContainer tracks which charts hold a
 * bank card and marks the card Delete only when the last chart removes it. BankCardInfoModel
 * mapping keeps a loaded OperationType even when an Icon is set, while GetData(true) hands out 0.
 * CompanyInfoModel, mapped twice, takes its persons from the second dto and empties its tags when
 * that dto has none. FilterModel.GetData copies its range values, flags and phone list into the
 * dto. TrandBalanceShow writes balances of magnitude 10000 or more in 万, and the test checks this
 * under the invariant culture.
 */
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The relationship diagram (RelationshipDepict.Diagram): its view models and graph source derive from WPF types, so
    /// these tests run the part that holds the diagram's objects between charts, ModelContainer,
    /// with the bank-card model the diagram shows, as the diagram's add, edit, delete and undo
    /// steps call it.
    /// </summary>
    public class DiagramTests
    {
        /// <summary>
        /// The helper builds a card with the given id, account and remark, then assigns the
        /// operation type in its own statement.
        /// </summary>
        private static BankCardInfoModel Card(string id, string account, string remark, int operationType)
        {
            var card = new BankCardInfoModel { Id = id, AccountNumber = account, Remark = remark };
            card.OperationType = operationType;
            return card;
        }

        [Fact]
        public void A_card_shared_by_two_charts_is_deleted_only_when_the_last_one_lets_go()
        {
            var container = new ModelContainer();
            var card = Card("c4", "6222000077778888", null, OperationType.None);
            // Passing true and a chart name registers the same card under each of the two charts.
            container.GetObject(card, true, "chart1");
            container.GetObject(card, true, "chart2");

            // After the first chart lets go, the card is still listed and not marked Delete,
            // because chart2 still holds it.
            container.Remove(card, "chart1");
            Assert.NotEqual(OperationType.Delete, card.OperationType);
            Assert.Single(container.GetAllObject<BankCardInfoModel>());

            // Once the last chart lets go, the card is marked Delete. The listing with false still
            // returns it.
            container.Remove(card, "chart2");
            Assert.Equal(OperationType.Delete, card.OperationType);
            Assert.Single(container.GetAllObject<BankCardInfoModel>(false));
        }

        [Fact]
        public void A_loaded_card_with_an_icon_keeps_its_operation_type()
        {
            // Loading goes through the Icon setter, yet the loaded operation type is kept.
            Assert.Equal(0, BankCardInfoModel.MapToModel(new BankCardDto { Id = "c5", OperationType = 0, Icon = "card" }).OperationType);
            // A loaded type of 1 survives mapping even though the Icon setter runs.
            Assert.Equal(1, BankCardInfoModel.MapToModel(new BankCardDto { Id = "c6", OperationType = 1, Icon = "card" }).OperationType);

            var card = BankCardInfoModel.MapToModel(new BankCardDto { Id = "c7", OperationType = 1 });
            // GetData(true) puts 0 into the dto, yet the model itself keeps 1.
            Assert.Equal(0, ((BankCardDto)card.GetData(true)).OperationType);
            Assert.Equal(1, card.OperationType);
        }

        [Fact]
        public void A_company_loaded_again_takes_the_new_persons_and_drops_removed_tags()
        {
            var company = new CompanyInfoModel();
            company.MapToModel(new CompanyDto
            {
                Id = "co1", Name = "公司",
                PersonList = new List<PersonDto> { new PersonDto { Id = "p1", Name = "张三", Duty = "经理" } },
                TagList = new List<TagTitleAplyDto> { new TagTitleAplyDto { Id = "t1", Title = "重点" } }
            });

            // The second load has no TagList. The test expects the tags to be emptied and person
            // p1's duty replaced.
            company.MapToModel(new CompanyDto
            {
                Id = "co1", Name = "公司",
                PersonList = new List<PersonDto> { new PersonDto { Id = "p1", Name = "张三", Duty = "董事" } }
            });

            Assert.Empty(company.TagList);
            Assert.Equal("董事", company.MapToDto().PersonList.Single().Duty);
        }

        [Fact]
        public void A_filter_saved_through_its_data_keeps_every_bound_flag_and_list()
        {
            var filter = new FilterModel { BillCountStart = 2, BillCountEnd = 9, BillMoneyStart = 100, IsCommmentRelationShip = true, PhoneList = new List<string> { "13800000000" } };

            // The false argument to GetData returns a FilterModelDto, and the assertions below
            // check each field copied over.
            var dto = (FilterModelDto)filter.GetData(false);

            Assert.Equal(2, dto.BillCountStart);
            Assert.Equal(9, dto.BillCountEnd);
            Assert.Equal(100, dto.BillMoneyStart);
            Assert.True(dto.IsCommmentRelationShip);
            Assert.Equal(new[] { "13800000000" }, dto.PhoneList);
        }

        /// <summary>
        /// The cases show the threshold is the magnitude: 9999 and -9999 stay as they are, 20000
        /// becomes 2万 and -25000 becomes -2.5万.
        /// </summary>
        [Theory]
        [InlineData("9999", "9999")]
        [InlineData("20000", "2万")]
        [InlineData("-25000", "-2.5万")]
        [InlineData("-9999", "-9999")]
        public void Card_balances_from_ten_thousand_up_are_shown_in_wan(string balance, string shown)
        {
            var card = new BankCardInfoModel { TrandBalance = decimal.Parse(balance, System.Globalization.CultureInfo.InvariantCulture) };
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the decimal point in "2.5". The caller's culture is
            // restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(shown, card.TrandBalanceShow);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
