// Stand-in for the Game Data Editor runtime: GDEDataManager, which reads the JSON data file into rows keyed by row key.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameDataEditor
{
    public static class GDEDataManager
    {
        public const string SchemaKey = "_gdeSchema";

        static Dictionary<string, object> dataDictionary = new Dictionary<string, object>();
        // Row keys per schema, in file order.
        static Dictionary<string, List<string>> keysBySchema = new Dictionary<string, List<string>>();

        // Row key -> row (Dictionary<string, object>, with a "_gdeSchema" entry).
        public static Dictionary<string, object> DataDictionary
        {
            get { return dataDictionary; }
        }

        // Reads the data file (a JSON object of rows). Returns false when the file is missing or not valid JSON.
        public static bool Init(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Console.Error.WriteLine("GDEDataManager: data file not found: " + filePath);
                return false;
            }
            // Numbers come as long or double; the row readers convert them.
            Dictionary<string, object> root = MiniJSON.Json.Deserialize(File.ReadAllText(filePath)) as Dictionary<string, object>;
            if (root == null)
            {
                Console.Error.WriteLine("GDEDataManager: the data file is not a JSON object: " + filePath);
                return false;
            }

            dataDictionary = root;
            keysBySchema = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, object> pair in root)
            {
                Dictionary<string, object> row = pair.Value as Dictionary<string, object>;
                object schema;
                if (row == null || !row.TryGetValue(SchemaKey, out schema) || schema == null)
                    continue;
                List<string> keys;
                if (!keysBySchema.TryGetValue(schema.ToString(), out keys))
                {
                    keys = new List<string>();
                    keysBySchema.Add(schema.ToString(), keys);
                }
                keys.Add(pair.Key);
            }
            return true;
        }

        // Keys of every row of the schema, in file order; an unknown schema gives an empty list and false.
        public static bool GetAllDataKeysBySchema(string schema, out List<string> dataKeys)
        {
            List<string> keys;
            if (schema != null && keysBySchema.TryGetValue(schema, out keys))
            {
                dataKeys = new List<string>(keys);
                return true;
            }
            dataKeys = new List<string>();
            return false;
        }
    }
}
