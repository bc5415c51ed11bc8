/*
 * Tracks completion of one pending diagram action across several targets. A caller sets
 * TargetCount, registers each target's expected value with AddTarget, and then calls
 * IsTargetAllFinish for every reported value. A report that matches its target raises TargetNum.
 * When TargetNum reaches TargetCount, the model resets IsBegin and TargetAction to 无 and returns
 * true, so the action is over.
 */
using System.Collections.Generic;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    #region 目标动作的属性

    /// <summary>
    /// 目标动作统计数据
    /// </summary>
    internal class TargetActionStatisticsModel
    {
        /// <summary>
        /// dia的ID
        /// </summary>
        public string diagramId;

        /// <summary>
        /// 动作目标的总数
        /// </summary>
        public int TargetCount = 0;

        /// <summary>
        /// 目标动作完成数
        /// </summary>
        public int TargetNum = 0;

        /// <summary>
        /// 动作发出
        /// </summary>
        public bool IsBegin = false;

        /// <summary>
        /// 动作类型
        /// </summary>
        public TargetActionEnum TargetAction;


        /// <summary>
        /// 当前动作的目标Dic
        /// </summary>
        private Dictionary<string, object> TargetDic = new Dictionary<string, object>();

        /// <summary>
        /// 添加动作目标
        /// </summary>
        /// <param name="targetId">目标ID</param>
        /// <param name="targetValue">目标值</param>
        public void AddTarget(string targetId, object targetValue)
        {
            // Indexer assignment means a repeated targetId replaces the earlier expected value
            // rather than adding a second target.
            this.TargetDic[targetId] = targetValue;
        }

        /// <summary>
        /// 动作目标是否全部完成
        /// </summary>
        /// <param name="targetId">目标ID</param>
        /// <param name="targetValue">目标值</param>
        /// <returns>全部完成的话，返回true</returns>
        public bool IsTargetAllFinish(string targetId = null, object targetValue = null)
        {
            //true:通过这个参数强制进行统计
            if (targetValue == null && targetId == null)
            {
                // A call with both arguments null counts one completion without matching anything;
                // if that does not reach TargetCount, it falls through and returns false because
                // targetId is null.
                this.TargetNum++;
                if (TargetNum == TargetCount)
                {
                    this.IsBegin = false;
                    TargetAction = TargetActionEnum.无;
                    return true;
                }
            }

            //正常操作
            if (targetId != null && this.TargetDic.TryGetValue(targetId, out object val))
            {
                // Doubles match within a tolerance below 2: expected 100.0 with reported 101.5
                // gives a difference of 1.5 and counts, while 102.0 gives 2 and falls through to
                // Equals, which also fails.
                if (targetValue is double && val is double)
                {
                    double doubleValueOne = (double)targetValue;
                    double doubleValueTwo = (double)val;
                    if (System.Math.Abs(doubleValueOne- doubleValueTwo)<2)
                    {
                        this.TargetNum++;
                        // Removing the matched target stops a second report for the same id from
                        // counting twice.
                        this.TargetDic.Remove(targetId);
                       
                        if (TargetNum == TargetCount)
                        {
                            this.IsBegin = false;
                            TargetAction = TargetActionEnum.无;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                       
                    }

                }
                // Non-double values, or doubles outside the tolerance, must be equal by Equals to
                // count.
                if (val.Equals(targetValue))
                {
                    this.TargetNum++;
                    this.TargetDic.Remove(targetId);

                    // A match that does not finish the action falls through to the final return
                    // false.
                    if (TargetNum == TargetCount)
                    {
                        this.IsBegin = false;
                        TargetAction = TargetActionEnum.无;
                        return true;
                    }
                }
            }
            //都不满足，返回false
            return false;
        }
    }
    #endregion

}
