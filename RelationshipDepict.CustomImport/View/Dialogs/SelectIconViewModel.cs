/*
 * Builds the data for an icon picker. Icons are read from a cached JSON string, filtered, and
 * shown through a view grouped by their Group value, with a count of icons for each group. The
 * static LastIconKey carries the current choice across instances, and the constructor, InitParm
 * and SelectIcon each mark the matching icon and its group as selected. InitParm also attaches the
 * resolved icon controls from a background task, one at a time on the UI thread. Confirm reports
 * the selected icon's key through ConfirmComplated and then closes the window.
 */
using RelationshipDepict.Diagram;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    [RegisterViewModelUrlAttribute(typeof(SelectIconView), "SelectIconViewModel", true)]
    public class SelectIconViewModel : RsWindowBase
    {
        public SelectIconViewModel()
        {
            Width = 900;
            Height = 600;
            Name = "选择图标";
            CanMaxBox = true;

            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            SelectGroupCommand = new DelegateCommand(OnSelectGroupCommandExecute);
            SelectIconCommand = new DelegateCommand(OnSelectIconCommandExecute);

            // The string cached under "Icons" must hold a JSON array of IconModel, and only
            // entries with a non-empty Classify are kept.
            var list = JsonConvert.DeserializeObject<List<IconModel>>(
                    Miverio.IA.Client.Cache.DataCache.Get<string>("Icons")).Where(t => !String.IsNullOrEmpty(t.Classify))
                    .ToList();
            // The match is made against the list before the two RemoveAll calls below, so an icon
            // marked here can still be removed from the list.
            var fnd = list.Find(t => t.Key == LastIconKey);
            if (fnd != null)
                fnd.IsSelected = true;
            IsBusy = true;
            list.RemoveAll(t => t.Key == "text");
            list.RemoveAll(t => t.Group == "国旗");
            // False sorts before true, so icons whose Group is "物品" move to the front, and because
            // OrderBy is stable the rest keep their cached order; for example, groups A, 物品, B
            // become 物品, A, B.
            list = list.OrderBy(t => t.Group != "物品").ToList();
            IconModelList = new ObservableCollection<IconModel>(list);
            // The grouping is set on the default view of this collection instance, so a list bound
            // to it shows the icons split under their Group values.
            cv = CollectionViewSource.GetDefaultView(IconModelList);
            cv.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            IsBusy = false;

            // Creates one GroupModel per distinct Group in the filtered list, with Count set to
            // its number of icons; for example, three icons in A and one in B give A:3 and B:1.
            var g = list.GroupBy(t => t.Group).ToDictionary(x => x.Key, y => y.ToList())
                .Select(t => new GroupModel { Name = t.Key, Count = t.Value.Count });

            GroupList.AddRange(g);
            // First throws if no group matches, so the group is only marked when fnd is still in
            // the filtered list.
            if (fnd != null && list.Contains(fnd))
                GroupList.First(t => t.Name == fnd.Group).IsSelected = true;
        }

        public bool IsFirstLoad { get; set; }

        private ICollectionView cv;
        private IconModel _selectedIcon;

        public ObservableCollection<GroupModel> GroupList { get; set; } = new ObservableCollection<GroupModel>();
        private ObservableCollection<IconModel> _IconModelList = new ObservableCollection<IconModel>();
        public ObservableCollection<IconModel> IconModelList
        {
            get
            {
                return this._IconModelList;
            }
            set
            {
                this._IconModelList = value;
                this.OnPropertyChanged("IconModelList");
            }
        }

        public IconModel SelectedIcon
        {
            get
            {
                return this._selectedIcon;
            }
            set
            {
                this._selectedIcon = value;
                this.OnPropertyChanged("SelectedIcon");
            }
        }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand SelectGroupCommand { get; set; }
        public DelegateCommand SelectIconCommand { get; set; }

        public Action<bool, string> ConfirmComplated;
        public Action<int> CancleComplated;

        /// <summary>
        /// Because it is static, the key chosen last stays in effect for every later instance in
        /// the same process; InitParm's "data" entry and SelectIcon overwrite it.
        /// </summary>
        public static string LastIconKey { get; set; }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);

            IsBusy = true;

            // The task is not awaited, so InitParm returns at once while IsBusy stays true until
            // every icon has been visited.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(20);
                Random rd = new Random();
                foreach (var item in IconModelList)
                {
                    if (IconResolveUtil.IconDict.ContainsKey(item.Key))
                    {
                        // Each resolvable icon waits 10 to 19 ms, since the upper bound of Next is
                        // exclusive, so 100 resolvable icons take about 1 to 2 seconds to appear.
                        System.Threading.Thread.Sleep(rd.Next(10, 20));
                        // Invoke runs the assignment on the UI thread and blocks the task until it
                        // finishes, so icons are attached in list order.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            item.IconControl = IconResolveUtil.IconDict[item.Key];
                        });
                    }
                }
                IsBusy = false;
            });
            // A "data" entry replaces the remembered key before the lookup below; without one, the
            // key from the previous dialog stays in use.
            if (param?.ContainsKey("data") == true)
            {
                LastIconKey = param["data"].ToString();
            }
            var fnd = IconModelList.FirstOrDefault(t => t.Key == LastIconKey);
            if (fnd != null)
            {
                fnd.IsSelected = true;
                // GroupList must contain the icon's group; the constructor builds both lists from
                // the same filtered icons.
                GroupList.First(t => t.Name == fnd.Group).IsSelected = true;
            }
        }
        /// <summary>
        /// Marks the icon with the given key and its group as selected, and remembers the key; an
        /// unknown key changes nothing. SelectedIcon, which ConfirmExecute reports, is left as it
        /// is.
        /// </summary>
        public void SelectIcon(string iconkey)
        {
            var fnd = IconModelList.FirstOrDefault(t => t.Key == iconkey);
            if (fnd != null)
            {
                fnd.IsSelected = true;
                LastIconKey = iconkey;
                GroupList.First(t => t.Name == fnd.Group).IsSelected = true;
            }
        }
        /// <summary>
        /// Closes the window without calling either callback.
        /// </summary>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
        private void ConfirmExecute(object obj)
        {
            // The callback runs before the window closes, and gets a null key when no icon is
            // selected.
            ConfirmComplated.Invoke(true, SelectedIcon?.Key);
            Windowbase.Close();
        }

        /// <summary>
        /// Marks the group passed as the command parameter; a parameter of any other type is
        /// ignored.
        /// </summary>
        private void OnSelectGroupCommandExecute(object obj)
        {
            var data = obj as GroupModel;

            if (data != null)
            {
                data.IsSelected = true;
            }
        }

        /// <summary>
        /// Sends a clicked IconModel through SelectIcon, so the remembered key and the group mark
        /// are updated too; any other parameter type is ignored.
        /// </summary>
        private void OnSelectIconCommandExecute(object obj)
        {
            var m = obj as IconModel;
            if (m != null)
            {
                SelectIcon(m.Key);
            }
        }
    }
}
