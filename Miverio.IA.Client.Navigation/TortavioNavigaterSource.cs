/*
 * Keeps an in-memory log of navigations, each entry holding the view model, the target Uri and the
 * data passed in, appended in the order AddNavigater is called.
 */
using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 导航源：记录经此导航打开的界面
    /// </summary>
    public class TortavioNavigaterSource
    {
        /// <summary>
        /// 导航记录（界面Model、Url、传入数据），按打开顺序
        /// </summary>
        public List<Tuple<HViewModelBase, Uri, object>> Navigaters { get; } = new List<Tuple<HViewModelBase, Uri, object>>();

        /// <summary>
        /// 增加导航记录
        /// </summary>
        public void AddNavigater(HViewModelBase model, Uri uri, object data)
        {
            // Nothing is deduplicated or removed, so the same model may appear in several entries.
            Navigaters.Add(new Tuple<HViewModelBase, Uri, object>(model, uri, data));
        }
    }
}
