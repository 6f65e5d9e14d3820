using RepGestionBase;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace iCatalog.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
    internal class Resources
    {
        private static CultureInfo resourceCulture;

        private static ResourceManager resourceMan;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap iPolarisStore => (Bitmap)ResourceManager.GetObject(nameof(iPolarisStore), resourceCulture);
        internal static Bitmap prestashop_logo => (Bitmap)ResourceManager.GetObject("prestashop-logo", resourceCulture);
        internal static Bitmap prestashop_logo1 => (Bitmap)ResourceManager.GetObject("prestashop-logo1", resourceCulture);
        internal static Bitmap prestashop_logo2 => (Bitmap)ResourceManager.GetObject("prestashop-logo2", resourceCulture);
        internal static Bitmap webcatalog_logo => (Bitmap)ResourceManager.GetObject("webcatalog-logo", resourceCulture);

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                var resource = resourceMan;
                if (resource == null)
                {
                    resource = resourceMan = new ResourceManager("iCatalog.Properties.Resources", typeof(Resources).Assembly);
                }
                return resource;
            }
        }

        internal Resources()
        {
        }
    }
}
