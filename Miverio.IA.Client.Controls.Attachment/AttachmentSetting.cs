/*
 * Exposes one static LoadingSetting instance that every user of this class shares and can modify.
 */
namespace Miverio.IA.Client.Controls.Attachment
{
    public class AttachmentSetting
    {
        public AttachmentSetting()
        {

        }
        public static readonly LoadingSetting LoadingSetting = new LoadingSetting();

    }
}
