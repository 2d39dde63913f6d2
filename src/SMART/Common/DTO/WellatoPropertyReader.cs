using System;
using System.Collections.Generic;
using System.IO;

namespace SMART.Common.DTO
{
    /// <summary>
    /// Reads the key=value lines of an ini file.
    /// </summary>
    public class WellatoPropertyReader
    {
        private static WellatoPropertyReader _instance = null;

        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public WellatoPropertyReader(string fileName)
        {
            foreach (string line in File.ReadAllLines(fileName))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    _values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The shared reader of system.ini in the application's base directory.
        /// </summary>
        public static WellatoPropertyReader GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WellatoPropertyReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system.ini"));
            }
            return _instance;
        }

        /// <summary>
        /// Returns the value of the key, or null when the file has no such key.
        /// </summary>
        public string GetValue(string key)
        {
            string value = null;
            _values.TryGetValue(key, out value);
            return value;
        }
    }
}
