/*
 * Extension that turns any object into an AttachModel by handing the mapping to AutoMapperHelper.
 */
using Miverio.IA.Infrastructure.Core;

namespace Miverio.IA.Client.Controls.Attachment
{
    public static class AttachModelHelper
    {
        public static AttachModel ToAttachModel(this object source)
        {
            return AutoMapperHelper.MapTo<AttachModel>(source);
        }
    }
}
