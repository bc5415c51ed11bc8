/*
 * Drives two view models against a live database, with the container and a new ProxyFactory set up
 * by ScreenService. The first test registers AccountPortraitProbe under the
 * "AccountPortraitViewModel" key, so a double-click on a bank-card node creates the probe. The
 * probe stores itself in a static field, which lets the test read the parameters the diagram
 * passed. The original registration is restored in finally. The second test creates a case through
 * the service, then opens the add-person view model with that case's id and a caller's PersonDto.
 * It confirms the dialog and checks both the dto and the stored person before deleting the case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Analysis;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Archives;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The account portrait as navigation makes it from its URL, kept so that the test sees what the
    /// diagram handed it. Under Mono the window itself (RsToolWindow) can't be made, so navigation
    /// stops there and the open callback, which wires ConfirmComplated, does not run.
    /// </summary>
    public class AccountPortraitProbe : AccountPortraitViewModel
    {
        /// <summary>
        /// This static field is shared between runs, so the test clears it before navigating and
        /// reads it afterwards.
        /// </summary>
        public static AccountPortraitProbe Opened;
        public Dictionary<string, object> Param;

        /// <summary>
        /// The probe records itself and the dictionary before the base class handles it, so the
        /// test sees exactly what navigation passed.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            Opened = this;
            Param = param;
            base.InitParm(param);
        }
    }

    /// <summary>
    /// Double-click on the relationship diagram's nodes (RelationDiagramViewModel, as the diagram
    /// page makes its nodes), and the person window as the portraits' "新增人员" opens it, against
    /// MariaDB on 127.0.0.1.
    /// </summary>
    [Collection("Test collection for RelationshipDepict.Tests.BusinessTests")]
    public class DiagramNodeTests
    {
        private static IRelationshipDepict ScreenService()
        {
            if (Container.Current == null)
            {
                Container.Init(typeof(IRelationshipDepict).Assembly);
            }
            // A new ProxyFactory is assigned on every call, replacing any factory set earlier.
            SystemContext.ProxyFactory = new ProxyFactory();
            return Container.Resolve<IRelationshipDepict>();
        }

        [Fact]
        public void Double_clicked_bank_card_opens_its_account_portrait_on_the_card_with_the_diagrams_cards_and_phones()
        {
            ScreenService();
            AccountPortraitProbe.Opened = null;
            NavigationService.RegisterModel("AccountPortraitViewModel", typeof(AccountPortraitProbe));
            try
            {
                var model = new RelationDiagramViewModel { TaskId = Guid.NewGuid().ToString() };
                // The account number varies between runs: "6222" followed by Ticks mod
                // 1,000,000,000. For example, ticks ending in 123456789 give "6222123456789".
                var card = new BankCardInfoModel { Id = Guid.NewGuid().ToString(), TaskId = model.TaskId, AccountNumber = "6222" + DateTime.Now.Ticks % 1000000000 };
                var node = model.DiagramSource.AddNodeItem(card);
                // The extra phone node is what the portrait's PhoneList must list alongside the
                // card.
                model.DiagramSource.AddNodeItem(new PhoneInfoModel { Id = Guid.NewGuid().ToString(), PhoneNO = "13800138000" });
                // Executing the command with the card node stands in for the double-click, which
                // navigates to the registered probe.
                model.DiagramSource.ShapeDoubleClickedCommand.Execute(node);

                var portrait = AccountPortraitProbe.Opened;
                Assert.Equal(model.TaskId, portrait.TaskId);
                Assert.Equal(card.AccountNumber, portrait.AccountNumber);
                Assert.True(portrait.CanEdit);
                // The "data" entry is a CurrentRelationDiagramModel that holds the very card
                // instance, not a copy.
                var data = Assert.IsType<CurrentRelationDiagramModel>(portrait.Param["data"]);
                Assert.Same(card, data.Data);
                Assert.Equal(new[] { card.AccountNumber }, data.BankCardList);
                Assert.Equal(new[] { "13800138000" }, data.PhoneList);
                Assert.Equal(card.AccountNumber, portrait.BankCardModel.AccountNumber);
            }
            finally
            {
                // Restoring the real type keeps the probe out of later navigations.
                NavigationService.RegisterModel("AccountPortraitViewModel", typeof(AccountPortraitViewModel));
            }
        }

        [Fact]
        public void New_person_from_a_portrait_fills_the_callers_PersonDto_and_is_kept_in_the_case()
        {
            var service = ScreenService();
            // SaveSurveyArchive returns the new case's task id. The Guid in "N" format makes the
            // name unique.
            var task = service.SaveSurveyArchive(new SurveyArchiveDto { Name = "档案 " + Guid.NewGuid().ToString("N"), Code = "D-23" });
            try
            {
                var dto = new PersonDto { TaskId = task, Id = Guid.NewGuid().ToString() };
                var window = new AddPersonArchivesViewModel();
                // The window reads the case from "taskid" and the caller's dto from "data".
                window.InitParm(new Dictionary<string, object> { { "taskid", task }, { "data", dto } });
                Assert.Equal("新增人员档案", window.Name);
                window.PersonModel.Name = "王五";
                window.ConfirmCommand.Execute(null);

                // Confirming writes the name back into the caller's dto as well as into the
                // database.
                Assert.Equal("王五", dto.Name);
                Assert.Equal("王五", service.GetPerson(dto.Id).Name);
            }
            finally
            {
                service.DeleteSurveyArchive(task);
            }
        }
    }
}
