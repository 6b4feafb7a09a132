// Stand-in for the Game Data Editor runtime: DictionaryExtensions, the row readers the generated GDE*Data classes use.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameDataEditor
{
    public static class DictionaryExtensions
    {
        // Builds a T from the row stored under key (a row of GDEDataManager.DataDictionary).
        public static bool TryGetCustom<T>(this Dictionary<string, object> dict, string key, out T data) where T : IGDEData, new()
        {
            object value;
            Dictionary<string, object> row;
            if (dict == null || key == null || !dict.TryGetValue(key, out value) || (row = value as Dictionary<string, object>) == null)
            {
                data = default(T);
                return false;
            }
            data = new T();
            data.LoadFromDict(key, row);
            return true;
        }

        public static bool TryGetInt(this Dictionary<string, object> dict, string key, out int data)
        {
            data = 0;
            object value;
            return dict != null && dict.TryGetValue(key, out value) && ToInt(value, out data);
        }

        public static bool TryGetFloat(this Dictionary<string, object> dict, string key, out float data)
        {
            data = 0f;
            object value;
            return dict != null && dict.TryGetValue(key, out value) && ToFloat(value, out data);
        }

        public static bool TryGetString(this Dictionary<string, object> dict, string key, out string data)
        {
            data = string.Empty;
            object value;
            if (dict == null || !dict.TryGetValue(key, out value) || value == null)
                return false;
            data = Convert.ToString(value, CultureInfo.InvariantCulture);
            return true;
        }

        public static bool TryGetIntList(this Dictionary<string, object> dict, string key, out List<int> data)
        {
            data = new List<int>();
            List<object> list;
            if (!TryGetList(dict, key, out list))
                return false;
            foreach (object item in list)
            {
                int i;
                ToInt(item, out i);
                data.Add(i);
            }
            return true;
        }

        public static bool TryGetStringList(this Dictionary<string, object> dict, string key, out List<string> data)
        {
            data = new List<string>();
            List<object> list;
            if (!TryGetList(dict, key, out list))
                return false;
            foreach (object item in list)
                data.Add(item == null ? string.Empty : Convert.ToString(item, CultureInfo.InvariantCulture));
            return true;
        }

        static bool TryGetList(Dictionary<string, object> dict, string key, out List<object> list)
        {
            list = null;
            object value;
            if (dict == null || !dict.TryGetValue(key, out value))
                return false;
            list = value as List<object>;
            return list != null;
        }

        static bool ToInt(object value, out int result)
        {
            result = 0;
            if (value is int)
            {
                result = (int)value;
                return true;
            }
            if (value is long)
            {
                result = (int)(long)value;
                return true;
            }
            if (value is float)
            {
                result = (int)(float)value;
                return true;
            }
            if (value is double)
            {
                result = (int)(double)value;
                return true;
            }
            if (value is bool)
            {
                result = (bool)value ? 1 : 0;
                return true;
            }
            string s = value as string;
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        static bool ToFloat(object value, out float result)
        {
            result = 0f;
            if (value is float)
            {
                result = (float)value;
                return true;
            }
            if (value is int)
            {
                result = (int)value;
                return true;
            }
            if (value is long)
            {
                result = (long)value;
                return true;
            }
            if (value is double)
            {
                result = (float)(double)value;
                return true;
            }
            string s = value as string;
            return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
