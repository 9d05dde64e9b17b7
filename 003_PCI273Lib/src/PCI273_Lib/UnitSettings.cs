/*
 * Holds six unit configuration values with their defaults and persists them as XML through
 * XmlSerializer. SaveSettings writes this instance to a file named Settings in the current working
 * directory. LoadSettings reads a given file, copies the values into this same instance, and
 * returns whether that worked. To read back what SaveSettings wrote, the caller must pass that
 * same path.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PCI273_Lib
{
    [Serializable]
    public class UnitSettings
    {
        private int _UpdateFrequency = 0;
        private bool _EnableLogging = true;
        private int _InputTimecode = 0;
        private int _DisplayFormat = 0;
        private int _TimeZone = 24;
        private bool _EnablePCupdate = false;

        public UnitSettings()
        {
        }
        public bool EnablePCupdate
        {
            set { _EnablePCupdate = value; }
            get { return _EnablePCupdate; }
        }

        public int UpdateFrequency
        {
            set { _UpdateFrequency = value; }
            get { return _UpdateFrequency; }
        }

        public bool EnableLogging
        {
            set { _EnableLogging = value; }
            get { return _EnableLogging; }
        }

        public int InputTimecode
        {
            set { _InputTimecode = value; }
            get { return _InputTimecode; }
        }

        public int DisplayFormat
        {
            set { _DisplayFormat = value; }
            get { return _DisplayFormat; }
        }

        public int TimeZone
        {
            set { _TimeZone = value; }
            get { return _TimeZone; }
        }

        public void SaveSettings()
        {
            // FileMode.Create overwrites any earlier Settings file. The path uses a backslash and
            // depends on the working directory at the time of the call.
            using (FileStream SettingsStream = new FileStream(Directory.GetCurrentDirectory() + @"\Settings", FileMode.Create))
            {
                XmlSerializer b = new XmlSerializer(typeof(UnitSettings));
                // XmlSerializer writes the public read-write properties, so all six settings go
                // into the file.
                b.Serialize(SettingsStream, this);
                SettingsStream.Close();
            }
        }

        public bool LoadSettings(string FileName)
        {
            try
            {
                using (FileStream SettingsStream = new FileStream(FileName, FileMode.Open))
                {
                    XmlSerializer b = new XmlSerializer(typeof(UnitSettings));
                    // The values are copied field by field into this object rather than replacing
                    // it, so existing references see the loaded settings.
                    UnitSettings p = (UnitSettings)b.Deserialize(SettingsStream);
                    _UpdateFrequency = p.UpdateFrequency;
                    _EnableLogging = p.EnableLogging;
                    _InputTimecode = p.InputTimecode;
                    _DisplayFormat = p.DisplayFormat;
                    _TimeZone = p.TimeZone;
                    _EnablePCupdate = p.EnablePCupdate;
                    SettingsStream.Close();
                    return true;
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (SerializationException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
