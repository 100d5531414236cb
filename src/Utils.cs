using System.Reflection;
using System.IO;
using GTA;
using GTA.Native;

namespace Quaveria
{
    public static class Utils
    {
        /// <summary>
        /// Gets a resource embedded in the library by name.
        /// </summary>
        public static Stream GetResourceAsStream(string resName)
        {
            // For example "PassengerControlSetup.ini" resolves to
            // "Quaveria.Resources.PassengerControlSetup.ini"; null when no such resource exists.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(
                string.Format("{0}.Resources.{1}", "Quaveria", resName));
        }
    }
}
