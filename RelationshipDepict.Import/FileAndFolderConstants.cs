namespace RelationshipDepict.Import
{
    public class FileAndFolderConstants
    {
        /// <summary>
        /// The program's folder under the user's local application data.
        /// </summary>
        public static readonly string LocalApplicationDataPath = System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ThinkTool");

        /// <summary>
        /// Thinking-map templates shipped with the program.
        /// </summary>
        public static readonly string LocalApplicationSystemTemplatePath = System.IO.Path.Combine(LocalApplicationDataPath, "Templates", "System");

        /// <summary>
        /// Thinking-map templates the user saved.
        /// </summary>
        public static readonly string LocalApplicationCustomTemplatePath = System.IO.Path.Combine(LocalApplicationDataPath, "Templates", "Custom");

        /// <summary>
        /// File suffix of a saved thinking-map template.
        /// </summary>
        public const string TemplateFileSuffix = ".tmpl";
    }
}
