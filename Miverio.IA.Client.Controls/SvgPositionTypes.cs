/*
 * Byte enum of two positions numbered from 1, so the default value 0 matches neither.
 */
namespace Miverio.IA.Client.Controls
{
    public enum SvgPositionTypes : byte
    {
        BeforeText=1,
        AfterText=2
    }
}
