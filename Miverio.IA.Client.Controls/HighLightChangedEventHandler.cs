/*
 * Handler signature for highlight-change events, carrying HighLightEventArgs.
 */
namespace Miverio.IA.Client.Controls
{
    public delegate void HighLightChangedEventHandler(object sender, HighLightEventArgs e);

}
