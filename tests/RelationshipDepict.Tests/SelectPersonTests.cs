using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RelationshipDepict.Diagram.Archives;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The person picker as its callers open it: the diagram's bank-card window hands a list of
    /// PersonInfoModel, the analysis screens (target bank card, phone, WeChat account, portraits)
    /// a list of PersonDto; the checked person comes back in the caller's own list.
    /// </summary>
    public class SelectPersonTests
    {
        private static SelectType<PersonInfoModel> Checked(string name)
        {
            return new SelectType<PersonInfoModel>(new PersonInfoModel { Id = Guid.NewGuid().ToString(), Name = name }) { IsChecked = true };
        }

        [Fact]
        public void ChosenPersonComesBackInTheCallersList()
        {
            var dtos = new ObservableCollection<PersonDto>();
            var picker = new SelectPersonViewModel();
            picker.InitParm(new Dictionary<string, object> { { "selectedmult", "false" }, { "data", dtos } });
            var person = Checked("郑十");
            picker.PersonModelList.Add(person);
            picker.ConfirmCommand.Execute(null);
            Assert.Equal(person.Content.Id, Assert.Single(dtos).Id);
            Assert.Equal("郑十", dtos[0].Name);

            var models = new ObservableCollection<PersonInfoModel>();
            picker = new SelectPersonViewModel();
            picker.InitParm(new Dictionary<string, object> { { "data", models } });
            picker.PersonModelList.Add(Checked("钱二"));
            picker.ConfirmCommand.Execute(null);
            Assert.Equal("钱二", Assert.Single(models).Name);
        }
    }
}
