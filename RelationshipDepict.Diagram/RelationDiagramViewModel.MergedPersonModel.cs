/*
 * Merges a list of person records into one new person record for the current task. Text fields are
 * joined from their distinct non-blank values with ";". Scalar fields take the first value that is
 * set or flagged. Element, tag and icon collections are combined and deduplicated. The input list
 * must be non-empty, because the state step reads its first item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Import;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图形推演类
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 操作类

        /// <summary>
        /// Builds and returns the merged person; the source persons' own fields and lists are only
        /// read, but their icon file objects are reused.
        /// </summary>
        private PersonInfoModel GetMergePerson(List<PersonInfoModel> personModelList)
        {
            PersonInfoModel newperson = new PersonInfoModel();
            newperson.Initial();
            // The merged record is tagged as new under the current task with a fresh Guid, so it
            // is a separate record from every source.
            newperson.TaskId = TaskId;
            newperson.OperationType = OperationType.New;
            newperson.Id = Guid.NewGuid().ToString();
            newperson.Nationality = "";
            newperson.ElementList = new ObservableCollection<ElementModel>();

            var names = personModelList.Where(p => !p.Name.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Name).Distinct();
            // For example, names "A", " ", "A" and "B" merge to "A;B", and an all-blank list gives
            // an empty string.
            newperson.Name = string.Join(";", names);
            var nickNames = personModelList.Where(p => !p.Nickname.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Nickname).Distinct();
            newperson.Nickname = string.Join(";", nickNames);
            newperson.Icon = personModelList.FirstOrDefault(T => T.Icon != null)?.Icon;
            newperson.DisplayIcon = personModelList.FirstOrDefault(T => T.DisplayIcon != null)?.DisplayIcon;
            newperson.DisplayIconList.AddRange(personModelList.SelectMany(T => T.DisplayIconList));
            // Nulls are dropped, and only the first icon for each FileID is kept. The kept objects
            // are the same instances held by the source persons.
            newperson.DisplayIconList = new ObservableCollection<Miverio.IA.Client.Controls.Attachment.FileInfoModel>(newperson.DisplayIconList.Where(p => p != null).GroupBy(P => P.FileID).Select(P => P.FirstOrDefault()));
            // Because these are shared instances, the new Ids are also seen through the source
            // persons' icon lists.
            newperson.DisplayIconList.ForEach(p => p.Id = Guid.NewGuid().ToString());
            // The result is true if any source is a suspect, otherwise false.
            newperson.IsSuspect = personModelList.FirstOrDefault(T => T.IsSuspect)?.IsSuspect ?? false;
            // The result is 1 if any source has 1, otherwise null.
            newperson.IsInvolved = personModelList.FirstOrDefault(T => T.IsInvolved == 1)?.IsInvolved;
            var IDCards = personModelList.Where(p => !p.IDCard.IsNullOrEmptyOrWhiteSpace()).Select(p => p.IDCard).Distinct();
            newperson.IDCard = string.Join(";", IDCards);
            var Occupations = personModelList.Where(p => !p.Occupation.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Occupation).Distinct();
            newperson.Occupation = string.Join(";", Occupations);
            // Takes the first gender other than 无, falling back to 无.
            newperson.Gender = personModelList.FirstOrDefault(T => T.Gender != Gender.无)?.Gender ?? Gender.无;

            // Replaces the earlier empty string; the result is null when no source has a
            // nationality.
            newperson.Nationality = personModelList.FirstOrDefault(T => !T.Nationality.IsNullOrEmptyOrWhiteSpace())?.Nationality;
            newperson.IsFollow = personModelList.FirstOrDefault(T => T.IsFollow == 1)?.IsFollow;
            // The result is 0 if any source has state 0, otherwise the first source's state.
            newperson.State = personModelList.FirstOrDefault(T => T.State == 0) != null ? 0 : personModelList.FirstOrDefault().State;
            var Addresss = personModelList.Where(p => !p.Address.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Address).Distinct();
            newperson.Address = string.Join(";", Addresss);
            var Positions = personModelList.Where(p => !p.Position.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Position).Distinct();
            newperson.Position = string.Join(";", Positions);
            var Remarks = personModelList.Where(p => !p.Remark.IsNullOrEmptyOrWhiteSpace()).Select(p => p.Remark).Distinct();
            newperson.Remark = string.Join(";", Remarks);

            // Elements with the same ETypeID and EValue pair collapse to the first one found.
            newperson.ElementList = new ObservableCollection<ElementModel>(
                personModelList.SelectMany(T => T.ElementList).GroupBy(T => new
                {
                    T.ETypeID,
                    EValue = T.EValue,
                }).Select(T => T.FirstOrDefault()));


            // Tags are deduplicated on the color code and content pair.
            newperson.TagList = new ObservableCollection<TagTitleAplyViewModel>(
                personModelList.SelectMany(T => T.TagList).GroupBy(T => new
                {
                    Color = T.ColorCode,
                    con = T.Content
                }).Select(T => T.FirstOrDefault()));
            // Each person type checked in any source is checked on the merged record, matched by
            // Id. The merged PersonTypeList must already hold that Id, or the lookup returns null
            // and the assignment throws.
            personModelList.SelectMany(T => T.PersonTypeList).Where(T => T.IsChecked).ToList().ForEach(t => newperson.PersonTypeList.FirstOrDefault(p => p.Id == t.Id).IsChecked = true);
            return newperson;
        }
        #endregion
    }
}
