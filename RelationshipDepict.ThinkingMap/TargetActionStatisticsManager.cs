/*
 * Tracks a batch of target actions for each diagram id, so that a view refresh can wait until all
 * expected targets have been reported. A caller starts a batch with StartTargetActionStatistics,
 * which replaces any earlier state for that diagram. The caller then reports targets through
 * AddTarget and polls IsTargetActionStatisticsFinish. SetDiagrtamActionEnd clears the begin flag
 * and resets the action to 无. All state lives in one dictionary inside a lazily created singleton.
 */
using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    /*
     * 自由布局时，有对图元的放大、缩小、拉伸等操作后需要刷新试图，导致递归调用，设计该类来过滤递归调用
     * 等所以要的操作都完成后，只刷新一次
     */
    public class TargetActionStatisticsManager
    {
        private static TargetActionStatisticsManager _Instance;
        public static TargetActionStatisticsManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // obj is a static field declared at the end of the class; the second null
                    // check under the lock keeps racing first reads from creating two instances.
                    lock (obj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new TargetActionStatisticsManager();
                        }
                    }
                }
                return _Instance;

            }
        }

        //每一张导图一个队列
        Dictionary<string, TargetActionStatisticsModel> dic = new Dictionary<string, TargetActionStatisticsModel>();

        public void StartTargetActionStatistics(string diagramId, int targetCount, TargetActionEnum targetAction)
        {
            if (string.IsNullOrWhiteSpace(diagramId))
            {
                return;
            }

            // TargetNum starts at 0 for each new batch, and this entry replaces any unfinished one
            // for the same diagram.
            var temp = new TargetActionStatisticsModel()
            {
                diagramId = diagramId,
                IsBegin = true,
                TargetAction = targetAction,
                TargetCount = targetCount,
                TargetNum = 0
            };

            //dictionary有则更新，没有则增加
            dic[diagramId] = temp;
        }

        public void AddTarget(string diagramId, string targetId, object targetValue)//object类型是因为导图实体类无法引用diagram或者shape类型
        {
            // Targets reported for a diagram with no started batch are dropped without notice.
            if (dic.TryGetValue(diagramId, out var temp))
            {
                temp.AddTarget(targetId, targetValue);
            }
        }

        public TargetActionEnum GetActionEnum(string diagramId)
        {
            // A diagram with no entry reports 图元卸载 rather than 无.
            if (dic.TryGetValue(diagramId, out var temp))
            {
                return temp.TargetAction;
            }
            else
                return TargetActionEnum.图元卸载;
        }

        //结束导图更新动作
        public void SetDiagrtamActionEnd(string diagramId)
        {
            if (dic.TryGetValue(diagramId, out var temp))
            {
                temp.IsBegin = false;
                temp.TargetAction = TargetActionEnum.无;
            }
        }

        //是否图的状态是开始
        public bool IsDiagramActionBegin(string diagramId)
        {
            if (dic.TryGetValue(diagramId, out var temp))
            {
                return temp.IsBegin;
            }

            return false;
        }

        public bool IsTargetActionStatisticsFinish(string diagramId, string targetId = null, object targetValue = null)
        {
            // Returns false when no batch exists for the diagram; otherwise the model decides,
            // using the optional target id and value.
            if (dic.TryGetValue(diagramId, out var temp))
            {
                if (temp.IsTargetAllFinish(targetId, targetValue))//true表示所有完成
                {
                    return true;
                }
            }
            return false;
        }
        private static readonly object obj = new object();
    }


}
