/*
 * Byte enum of three text box kinds numbered from 1, so 0 is unnamed.
 */
namespace Miverio.IA.Client.Controls
{
    public enum VTextBoxTypes : byte
    {
        Normal = 1,
        IdentityCard = 2,
        Mobile = 3,
    }
}
