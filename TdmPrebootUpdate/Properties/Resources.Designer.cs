namespace TdmPrebootUpdate.Properties
{
    /// <summary>
    /// The program's resources (Resources.resx): the tray icon.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TdmPrebootUpdate.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Icon App
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("App", resourceCulture); }
        }
    }
}
