// Stand-in for the EasyExcel plug-in's runtime: row classes read from Resources/EasyExcel/<RowClass>.json sheets, indexed by their key field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace EasyExcel
{
    /// <summary>Marks the key field of a row class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EEKeyFieldAttribute : Attribute { }

    /// <summary>Base of the row classes in EasyExcelGenerated.</summary>
    public abstract class EERowData { }

    /// <summary>
    /// Holds one sheet per row class: the rows in file order and the same rows by key. A sheet is
    /// a JSON array of rows; keys are compared as invariant strings, so int and string keys work.
    /// </summary>
    public class EEDataManager
    {
        class Sheet
        {
            public List<EERowData> Rows = new List<EERowData>();
            public Dictionary<string, EERowData> ByKey = new Dictionary<string, EERowData>();
        }

        readonly Dictionary<Type, Sheet> sheets = new Dictionary<Type, Sheet>();

        /// <summary>Reads the sheet of every row class in the assembly.</summary>
        public void Load()
        {
            sheets.Clear();
            foreach (var t in typeof(EERowData).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(EERowData)) && !t.IsAbstract)
                    GetSheet(t);
        }

        public T Get<T>(object key) where T : EERowData
        {
            GetSheet(typeof(T)).ByKey.TryGetValue(KeyOf(key), out var row);
            return (T)row;
        }

        /// <summary>A new list of all rows in sheet order.</summary>
        public List<T> GetList<T>() where T : EERowData
        {
            return GetSheet(typeof(T)).Rows.Cast<T>().ToList();
        }

        Sheet GetSheet(Type t)
        {
            if (sheets.TryGetValue(t, out var sheet))
                return sheet;
            sheet = new Sheet();
            sheets[t] = sheet;
            var asset = Resources.Load<TextAsset>("EasyExcel/" + t.Name);
            if (asset == null)
            {
                Debug.LogError("EasyExcel: no sheet for " + t.Name);
                return sheet;
            }
            var keyField = t.GetFields().FirstOrDefault(f => f.IsDefined(typeof(EEKeyFieldAttribute)));
            var rows = (IList)JsonConvert.DeserializeObject(asset.text, typeof(List<>).MakeGenericType(t));
            foreach (EERowData row in rows)
            {
                sheet.Rows.Add(row);
                if (keyField != null)
                    sheet.ByKey[KeyOf(keyField.GetValue(row))] = row;
            }
            return sheet;
        }

        static string KeyOf(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }
    }
}
