using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Miverio.IA.Client.Themes;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// The start: ThemeController.LoadTheme and the windows load their dictionaries and art by pack
    /// URI from the program's one assembly, and LoadTheme reads its keys with FindResource, which
    /// throws when one is missing. WPF does not run here, so the compiled resources are read as the
    /// pack URIs name them (path below component/, lower case, .xaml compiled to .baml).
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ProgramHoldsTheDictionariesAndArtTheStartAndWindowsLoad()
        {
            var resources = new Dictionary<string, byte[]>();
            var assembly = typeof(ThemeController).Assembly;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    var bytes = new MemoryStream();
                    ((Stream)entry.Value).CopyTo(bytes);
                    resources[(string)entry.Key] = bytes.ToArray();
                }
            }
            byte[] Load(string uri)
            {
                const string component = "/RelationshipDepict;component/";
                Assert.StartsWith(component, uri.Replace("pack://application:,,,", ""));
                var name = uri.Substring(uri.IndexOf(component) + component.Length).ToLowerInvariant().Replace(".xaml", ".baml");
                Assert.True(resources.ContainsKey(name), name);
                return resources[name];
            }

            // ThemeController.LoadTheme(app, ThemeTypes.DefaultGray), as App.OnStartup calls it
            var theme = Load(string.Format("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/{0}/Styles/Generic.xaml", ThemeTypes.DefaultGray));
            Load("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Controls/Themes/TelerikRadGridView.xaml");
            var own = Load("/RelationshipDepict;component/RelationshipDepict/Themes/Generic.xaml");
            foreach (var key in new[] { "Tortavio_FontFamily_Default", "Tortavio_FontSize_Default", "Tortavio_Color_Primary" })
            {
                Assert.True(Contains(theme, key), key);
            }
            // HDesktopAlert's keys
            Assert.All(new[] { "MessageImage", "WarningImage", "SuccImage", "ErrImage", "DesktopAlertButton" }, key => Assert.True(Contains(own, key), key));

            // the windows' and controls' dictionaries, the diagram's icon templates, the art named by URI
            foreach (var uri in new[]
            {
                "/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/MetroWindow.xaml",
                "/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/HWindow.xaml",
                "/RelationshipDepict;component/Miverio.IA.Client.Controls/Windows/HToolWindow.xaml",
                "/RelationshipDepict;component/Miverio.IA.Client.Controls/WatermarkTextBox/WatermarkTextBoxStyle.xaml",
                "/RelationshipDepict;component/RelationshipDepict/Resources/IconResource.xaml",
                "/RelationshipDepict;component/RelationshipDepict.Diagram/Themes/IconDictionary.xaml",
                "pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Import/Desktop.png",
                "pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Import/Computer.png",
                "pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Relationship/img_user_login.png",
                "pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Svg/Phone.svg",
                "pack://application:,,,/RelationshipDepict;component/RelationshipDepict.Diagram/Resources/Phone.svg",
            })
            {
                Load(uri);
            }
        }

        // BAML keeps each x:Key as a length-prefixed UTF-8 string.
        private static bool Contains(byte[] baml, string key)
        {
            var k = Encoding.UTF8.GetBytes(key);
            return Enumerable.Range(1, baml.Length - k.Length).Any(i => baml[i - 1] == k.Length && baml.Skip(i).Take(k.Length).SequenceEqual(k));
        }
    }
}
