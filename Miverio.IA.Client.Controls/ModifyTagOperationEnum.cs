/*
 * Lists the two operations a tag modification can carry: editing or deletion.
 */
namespace Miverio.IA.Client.Controls
{
    public enum ModifyTagOperationEnum
    {
        编辑,
        删除
    }
}
