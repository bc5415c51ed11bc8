/*
 * Turns bank-card links and target card numbers into diagram nodes, grouped by card number, with
 * each node flagged true if already on the diagram or false if newly built. Every card is resolved
 * by the first source that has it: nodes already on the diagram, then the nodes of the card's
 * owner from personBanks, then card data fetched for TaskId. Cards found in none of these keep an
 * empty node map.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 卡号图视图状态
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region Method
        /// <summary>
        /// 将与查询实体卡序列相关的数据转换为卡Node
        /// key目标卡号，value与目标卡交易的卡号（是否加载默认为true表示数据还未加载）
        /// 返回任务卡最终加载的交易卡数据
        /// </summary>
        /// <returns>The bank card relation to node.</returns>
        /// <param name="target">目标卡号序列.</param>
        /// <param name="relations">银行卡和银行卡的直接链接集合</param>
        public Dictionary<string, Dictionary<RelationshipNode, bool>> ConverterBankCardRelationToNode(List<string> target,
                                                                                                      List<BankRelationLink> relations,
                                                                                                      bool IsOnlyRefalshTarget = false)
        {
            Dictionary<string, Dictionary<RelationshipNode, bool>> result = new Dictionary<string, Dictionary<RelationshipNode, bool>>();
            // Link endpoints and targets are merged and deduplicated, so link A→B with targets [B,
            // C] yields A, B, C.
            var allCards = relations.Select(T => T.SourceId).Concat(relations.Select(T => T.TargetId)).Concat(target).Distinct().ToList();
            //目标卡序列在关系图中已加载的卡号Node Dictionary
            var dgmCards = GetDiagramAllBankCards();
            //目标卡序列未被加载的卡号序列
            var ncards = allCards.Where(T => !dgmCards.ContainsKey(T)).ToList();
            //获取任务卡拥有者相关
            var rcard = personBanks.Where(T => T.Value.Exists(K => ncards.Contains(K.EValue))).Select(T => T.Key).ToList();
            // The owners are converted with no manual links, and the result is looked up per owner
            // key below.
            var personBankNodes = ConverterPersonRelationToNode(rcard, new List<ManualRelationLink>());
            //从数据库获取未被加载的卡号信息
            var bankCards = ((RelationshipDepict.Interface.IBankData)RelationshipServiceProxy.Instance).GetBankCardListByCardNos(TaskId, ncards).ToDictionary(T => T.AccountNumber, V => V);

            foreach (var key in allCards)
            {
                //构造结果集
                if (!result.TryGetValue(key, out var hm))
                {
                    // An entry is created before any lookup, so a card that matches nothing still
                    // appears with an empty map.
                    hm = new Dictionary<RelationshipNode, bool>();
                    result.Add(key, hm);
                }
                //处理目标卡序列
                if (dgmCards.ContainsKey(key))
                {
                    foreach (var node in dgmCards[key])
                    {
                        // With IsOnlyRefalshTarget set, hidden or invisible diagram nodes are left
                        // out of the card's map.
                        if (!IsOnlyRefalshTarget || (node.Visibility == System.Windows.Visibility.Visible && !node.IsHide))
                        {
                            // A node listed twice for the same card is added only once.
                            if (!hm.ContainsKey(node))
                            {
                                hm.Add(node, true);
                            }
                        }
                    }
                    // Cards already on the diagram skip the owner and database lookups.
                    continue;
                }
                //不是目标卡尝试查询卡拥有者,处理卡拥有者
                var personID = personBanks.Where(T => T.Value.Exists(K => K.EValue == key)).Select(T => T.Key);
                // Count() re-runs the personBanks query, so it is evaluated once here and again in
                // the loop.
                if (personID != null && personID.Count() > 0)
                {
                    foreach (var item3 in personID)
                    {
                        if (personBankNodes.ContainsKey(item3))
                        {
                            // A card shared by several owners collects the nodes of each owner
                            // found in personBankNodes.
                            hm.AddRange(personBankNodes[item3]);
                        }
                    }
                    continue;
                }
                //处理交易卡
                if (bankCards.ContainsKey(key))
                {
                    // Only cards returned by GetBankCardListByCardNos reach this branch.
                    var model = BankCardInfoModel.MapToModel(bankCards[key]);
                    //如果缓存中没有当前卡
                    if (!(ModelContainer.Current.GetObject(model.Id) is BankCardInfoModel))
                    { ModelContainer.Current.GetObject(model, false, ""); }
                    // The converter is chosen for this model, and its node is marked false because
                    // it is new to the diagram.
                    var temp = DiagramSource.GetConverter(model).Converter(model);
                    //将放入新增数据，未加载
                    hm.Add(temp, false);
                }
            }
            return result;
        }
        #endregion
    }
}
