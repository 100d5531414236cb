using System;
using System.IO;
using System.Windows.Forms;

namespace Quaveria
{
    /// <summary>
    /// Key bindings read from scripts/Passenger.ini, which is created with default contents when
    /// missing.
    /// </summary>
    public static class Globals
    {
        // Private members
        private static bool VSBuild = false;

        // Setup File
        public static Keys EnterVehicle { get; set; }
        public static Keys DriveWP { get; set; }
        public static Keys DriveBy { get; set; }
        public static Keys ExitVehicle { get; set; }

        // Initilization
        public static void InitGlobals()
        {
            LoadSettings();
        }

        // Load Setup File
        public static void LoadSettings()
        {
            Stream stream = null;
            String FilePath = "scripts/Passenger.ini";
            // Both branches open the file when present, else create it from bundled defaults and
            // rewind before parsing.
            if (VSBuild == true)
            {
                if (File.Exists(FilePath))
                {
                    stream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                else
                {
                    stream = File.Create(FilePath);
                    Stream inputStream = Utils.GetResourceAsStream("PassengerControlSetup.ini");
                    inputStream.Seek(0, SeekOrigin.Begin);
                    inputStream.CopyTo(stream);
                    stream.Flush();
                    // Rewind after writing so the parser reads the new file from the start.
                    stream.Seek(0, SeekOrigin.Begin);
                }
            }
            else
            {
                // Default file contents, written byte for byte when the file does not exist.
                string base64String = "IyBQYXNzZW5nZXIgQ29udHJvbCBTZXR1cA0KIyBDcmVkaXRzIFhCTFRvb3RoUGlrIEZvciBDb25maWcgU291cmNlDQojIEtleSBMaXN0OiBodHRwczovL21zZG4ubWljcm9zb2Z0LmNvbS9lbi11cy9saWJyYXJ5L3N5c3RlbS53aW5kb3dzLmZvcm1zLmtleXMlMjh2PXZzLjExMCUyOS5hc3B4DQojIFNpbXBsZSBQYXNzZW5nZXIgTW9kIHYxLjQgLSBSb29mdDBwWzIwMTVdDQoNCi5LZXlzDQpFbnRlclZlaGljbGUgPSBFDQpEcml2ZVdQID0gU3BhY2UNCkRyaXZlQnkgPSBEZWxldGUNCkV4aXRWZWhpY2xlID0gIEY=";
                byte[] data = Convert.FromBase64String(base64String);

                if (File.Exists(FilePath))
                {
                    stream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                else
                {
                    stream = File.Create(FilePath);

                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.BaseStream.Position = 0;
                    writer.Write(data, 0, data.Length);
                    writer.Flush();
                    writer.BaseStream.Seek(0, SeekOrigin.Begin);
                }
            }
            
            // The stream is closed straight after construction, so all reading must happen inside
            // it.
            MainSetup = new Structs.SetupFile(stream);
            stream.Close();

            // Keys
            EnterVehicle = MainSetup.GetEntryByName("Keys", "EnterVehicle").KeyValue;
            DriveWP = MainSetup.GetEntryByName("Keys", "DriveWP").KeyValue;
            DriveBy = MainSetup.GetEntryByName("Keys", "DriveBy").KeyValue;
            ExitVehicle = MainSetup.GetEntryByName("Keys", "ExitVehicle").KeyValue;
 
        }

        // Main Setup File
        public static Structs.SetupFile MainSetup { get; set; }

    }

}
