/*
 * Loads every cell item table and rule set table from JSON text assets under Resources once, when
 * the class is first used, and exposes each as a static property. It can also write a table back
 * to a JSON file in the project. Reading and saving both go through JsonHelper, so the Vector
 * converters apply and saved files can be read back.
 */
using Database.Items;
using Database.Tables;
using Helpers.Json;
using System.IO;
using UnityEngine;

namespace Database
{
    public static class DatabaseManager
    {
        private const string RelativeDatabaseJsonFilesRootPath = "Database";
        private const string AbsoluteDatabaseJsonFilesRootPath = "Assets/Resources/Database";
        
        
        public static CellItemsTable CellItemsTable { get; private set; } = new CellItemsTable();

        public static CellItemsTable ForestBottomPropsTable { get; private set; } = new CellItemsTable();

        public static CellItemsTable ForestLakeTable { get; private set; } = new CellItemsTable();

        public static CellItemsTable ForestTopPropsTable { get; private set; } = new CellItemsTable();

        
        
        public static CellRuleSetsTable LakesCellRuleSetsTable { get; private set; } = new CellRuleSetsTable();

        public static CellItemsTable ForestRoadTable { get; private set; } = new CellItemsTable();

        public static CellRuleSetsTable RoadsCellRuleSetsTable { get; private set; } = new CellRuleSetsTable();
        
        
        /// <summary>
        /// Runs before the first access to any member. The property initializers run first, and
        /// Read then replaces each of those empty tables.
        /// </summary>
        static DatabaseManager()
        {
            Read();
        }

        private static void Read()
        {
            CellItemsTable = InitializeFromJsonFile<CellItemsTable, CellItem>(nameof(CellItemsTable));
            
            ForestBottomPropsTable = InitializeFromJsonFile<CellItemsTable, CellItem>(nameof(ForestBottomPropsTable));
            
            ForestLakeTable = InitializeFromJsonFile<CellItemsTable, CellItem>(nameof(ForestLakeTable));
            
            ForestTopPropsTable = InitializeFromJsonFile<CellItemsTable, CellItem>(nameof(ForestTopPropsTable));
            
            LakesCellRuleSetsTable = InitializeFromJsonFile<CellRuleSetsTable,CellRuleSetContainer>(nameof(LakesCellRuleSetsTable));

            ForestRoadTable = InitializeFromJsonFile<CellItemsTable, CellItem>(nameof(ForestRoadTable));
            
            RoadsCellRuleSetsTable = InitializeFromJsonFile<CellRuleSetsTable,CellRuleSetContainer>(nameof(RoadsCellRuleSetsTable));
        }

        private static T1 InitializeFromJsonFile<T1, T2>(string jsonFileName) where T1: Abstract.BaseTable<T2> where T2: Abstract.BaseTableItem
        {
            var jsonFileLocalRootPath = Path.Combine(RelativeDatabaseJsonFilesRootPath, jsonFileName);
            
            // The path has no extension, as Resources.Load expects: "Database/ForestLakeTable"
            // finds the ForestLakeTable text asset. A missing asset yields null, the next line
            // then throws, and the whole type initializer fails.
            var jsonTextFile = Resources.Load<TextAsset>(jsonFileLocalRootPath);
            
            var json = jsonTextFile.text;
            
            var result = JsonHelper.DeserializeObject<T1>(json);

            return result;
        }
        
        public static string SaveToJsonFile<T1, T2>(object table, string jsonFileName) where T1: Abstract.BaseTable<T2> where T2: Abstract.BaseTableItem
        {
            // The file name is the table's own, as Read loads it: nameof(ForestLakeTable) is
            // written to Assets/Resources/Database/ForestLakeTable.json.
            var jsonFileRootPath = Path.Combine(AbsoluteDatabaseJsonFilesRootPath, jsonFileName) + ".json";
            
            var json = JsonHelper.SerializeObject(table);
            
            File.WriteAllText(jsonFileRootPath, json);
            
            Debug.Log($"{jsonFileName} saved to {jsonFileRootPath}");

            return jsonFileRootPath;
        }
    }
}
