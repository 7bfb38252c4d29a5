namespace Client
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The program's icons and the TaskbarForm images (blank placeholders in Resource.resx).
    /// </summary>
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Client.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon icon => (Icon)ResourceManager.GetObject("icon");

        internal static Icon linkable => (Icon)ResourceManager.GetObject("linkable");

        internal static Bitmap port_w => (Bitmap)ResourceManager.GetObject("port_w");

        internal static Bitmap port_b => (Bitmap)ResourceManager.GetObject("port_b");

        internal static Bitmap INET_LOCK => (Bitmap)ResourceManager.GetObject("INET_LOCK");
    }
}
