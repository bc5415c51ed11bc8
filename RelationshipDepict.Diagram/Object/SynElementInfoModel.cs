/*
 * Wraps another sync model for synchronization, copying its SynID into Id at construction and
 * using Id as its own SynID.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using Telerik.Windows.Data;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 需要同步的对象信息
    /// </summary>
    public class SynElementInfoModel : ISynModel, IModelSerialize
    {
        public SynElementInfoModel(ElementModel element, ISynModel model)
        {
            // Id is a snapshot taken here, so a later change to the wrapped model's SynID is not
            // reflected. A null model throws.
            Model = model;
            Id = model.SynID;
        }

        public ISynModel Model { get; set; }
        #region ISynModel接口属性
        public string SynID
        {
            get
            {
                return Id;
            }
        }
        #endregion

        #region ISynElementData接口属性
        public string Id { get; set; }
        public int OperationType { get; set; }
        #endregion


        public string ValidName { get; }

        /// <summary>
        /// Always returns null, whatever the flag.
        /// </summary>
        public object GetData(bool ignoreOperationType = false)
        {
            return null;
        }

        public void UpdatePropertyChanged()
        {

        }
    }
}
