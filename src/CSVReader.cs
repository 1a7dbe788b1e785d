/*
 * Turns CSV text into a string grid indexed [column, row] and fills objects from it by reflection,
 * matching header cells to public field names. SplitCsvGrid splits each line with SplitCsvLineFast
 * and strips quoting; LoadCSVTable makes one object per data row; LoadCSVObjectStatic reads
 * key/value rows into public static fields. ParseTypeValue converts each cell text to the field's
 * type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class CSVReader
{
    /// <summary>
    /// Shared buffer that SplitCsvLineFast clears and returns, so its contents last only until the
    /// next split.
    /// </summary>
    static List<string> tokens = new List<string>();
    public static string[,] SplitCsvGrid(string csvText, int startline)
    {
        // Empty lines are dropped before indexing, so startline counts only non-empty lines.
        string[] lines = csvText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        // finds the width of the header row
        int width = SplitCsvLineFast(lines[startline]).Count;

        // creates new 2D string grid to output to
        string[,] outputGrid = new string[width, lines.Length];

        for (int y = 0; y < lines.Length; y++)
        {
            List<string> row = SplitCsvLineFast(lines[y]);

            // Cells that are not set stay null, which LoadCSVTable treats as empty.
            for (int x = 0; x < row.Count; x++)
            {
                // replace double double quote to double quote
                string val = row[x];
                if (!string.IsNullOrEmpty(val))
                {
                    // Undoes CSV quoting; the raw cell "say ""hi""" becomes say "hi".
                    val = val.Replace("\"\"", "\"");
                    if (val[0] == '"' && val.Length > 1)
                    {
                        val = val.Substring(1);
                    }
                    if (val.Length > 1 && val[val.Length - 1] == '"')
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                    outputGrid[x, y] = val;
                }
            }
        }
        return outputGrid;
    }
    
    /// <summary>
    /// Splits at commas outside quotes; quote characters only toggle that state and stay in the
    /// token, and each token is trimmed, so "a, b" gives "a" and "b".
    /// </summary>
    static List<string> SplitCsvLineFast(string csvText)
    {
        int index = -1;
        int i = 0;
        bool insideQuote = false;
        tokens.Clear();
        while (i < csvText.Length)
        {
            char chr = csvText[i];
            switch (chr)
            {
                case '\"': insideQuote = !insideQuote; break;
                case ',':
                    {
                        if (!insideQuote)
                        {
                            tokens.Add(csvText.Substring(index + 1, i - index).Trim(' ', ','));
                            index = i;
                        }
                    }
                    break;
                default:
                    break;
            }
            ++i;
        }
        // A line ending in a comma adds no trailing empty token, so "a,b," yields two tokens.
        if (index != csvText.Length - 1)
        {
            tokens.Add(csvText.Substring(index + 1).Trim());
        }

        return tokens;
    }

    public static void LoadCSVTable<T>(string csvTable, out List<T> result, int startline = 0) where T : new()
    {
        LoadCSVTable<T, List<T>>(csvTable, out result, startline);
    }

    public static void LoadCSVTable<T>(string csvTable, out IdBasedList<T> result, int startline = 0) where T : IdBased, new()
    {
        LoadCSVTable<T, IdBasedList<T>>(csvTable, out result, startline);
    }

    /// <summary>
    /// The row at startline names fields; columns that are empty, contain "[Skip]" or match no
    /// public field are ignored. Each later row builds a new T and is added unless every mapped
    /// cell is empty. The two overloads above only fix the list type.
    /// </summary>
    public static void LoadCSVTable<T, L>(string csvTable, out L result, int startline = 0) where T : new() where L : System.Collections.Generic.IList<T>, new()
    {
        result = new L();
        Type type = typeof(T);
        // FieldInfo.SetValue on a value-type T would change a boxed copy, not t, so structs are
        // rejected and an empty list is returned.
        if (type.IsClass == false)
        {
            LogUtility.LogWarning(typeof(T).Name + ":Struct is not supported:"+type.Name);
            return;
        }
        string[,] table = SplitCsvGrid(csvTable, startline);
        // GetUpperBound(0) + 1 is the column count.
        FieldInfo[] fields = new FieldInfo[table.GetUpperBound(0) + 1];
        CSVAttribute[] customs = new CSVAttribute[fields.Length];
        for (int i = 0; i <= table.GetUpperBound(0); i++)
        {
            string fieldName = table[i, startline];
            if(string.IsNullOrEmpty(fieldName) || fieldName.Contains("[Skip]"))
            {
                continue;
            }
            fields[i] = type.GetField(fieldName);
            if (fields[i] != null)
            {
                var cs = fields[i].GetCustomAttributes(typeof(CSVAttribute), false);
                if (cs != null && cs.Length > 0)
                {
                    customs[i] = cs[0] as CSVAttribute;
                }
            }
        }
        for (int j = 1 + startline; j <= table.GetUpperBound(1); j++)
        {
            T t = new T();
            bool isEmptyRow = true;
            for (int i = 0; i <= table.GetUpperBound(0); i++)
            {
                FieldInfo field = fields[i];
                CSVAttribute attr = customs[i];
                if (field == null)
                {
                    continue;
                }
                string value = table[i, j];
            
                Type feildType = field.FieldType;
                // Empty cells give arrays zero length and other non-primitive, non-string types a
                // new instance, while primitives and strings keep their defaults.
                if (string.IsNullOrEmpty(value))
                {
                    if (feildType.IsArray)
                    {
                        Type elemType = feildType.GetElementType();
                        field.SetValue(t, Array.CreateInstance(elemType, 0));
                    }
                    else if (!feildType.IsPrimitive && feildType != typeof(string))
                    {
                        field.SetValue(t, Activator.CreateInstance(feildType));
                    }
                    continue;
                }
                isEmptyRow = false;
                try
                {
                    if (feildType.IsArray)
                    {
                        Type elemType = feildType.GetElementType();
                        // Array cells split on '|'; "1|2|3" fills an int[] with 1, 2 and 3.
                        string[] elemStrings = value.Split('|');
                        System.Array array = System.Array.CreateInstance(elemType, elemStrings.Length);
                        for (int k = 0; k < elemStrings.Length; k++)
                        {
                            array.SetValue(ParseTypeValue(elemType, elemStrings[k]), k);
                        }
                        field.SetValue(t, array);
                    }
                    else
                    {
                        // A CSVAttribute sends the cell through the enum-aware overload.
                        if(attr!=null)//enum value
                        {
                            field.SetValue(t, ParseTypeValue(feildType, attr, value));
                        }
                        else
                        {
                            field.SetValue(t, ParseTypeValue(feildType, value));
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed parse logs a warning and leaves that field unchanged; the row is
                    // still added.
                    LogUtility.LogWarning(e.Message);
                }
            }
            if (!isEmptyRow)
            {
                result.Add(t);
            }
        }
    }

    /// <summary>
    /// With an enum attribute type, one name maps to its value and '|'-separated names are OR-ed,
    /// e.g. A=1 and B=4 with "A|B" give 5; fields that are not int return null.
    /// </summary>
    static object ParseTypeValue(Type field_type, CSVAttribute attribute, string val)
    {
        if (field_type == typeof(int))
        {
            if (attribute.objType.IsEnum)
            {
                int value = 0;
                if (!string.IsNullOrEmpty(val))
                {
                    string[] values = val.Split('|');
                    if (values.Length == 1)
                    {
                        value = (int)Enum.Parse(attribute.objType, val);
                        return value;
                    }
                    else
                    {
                        foreach (string p in values)
                        {
                            value |= (int)Enum.Parse(attribute.objType, p);
                        }
                    }
                }
                return value;
            }
            else
            {
                return int.Parse(val);
            }
        }
        return null;
    }

    static object ParseTypeValue(Type field_type, string val)
    {
        if(field_type == typeof(int))
        {
            return int.Parse(val);
        }
        else if (field_type == typeof(uint))
        {
            return uint.Parse(val);
        }
        else if (field_type == typeof(string))
        {
            // "<br>" in a cell becomes a newline.
            return val.Replace("<br>", "\n");
        }
        else if (field_type == typeof(float))
        {
            return float.Parse(val);
        }
        else if (field_type == typeof(double))
        {
            return double.Parse(val);
        }
        else if (field_type == typeof(bool))
        {
            return bool.Parse(val);
        }
        else if (field_type == typeof(Color))
        {
            // Colors are 8 hex digits RRGGBBAA; "FF000080" gives red with alpha 128/255, about
            // 0.5.
            uint v = uint.Parse(val, System.Globalization.NumberStyles.HexNumber);
            byte r = (byte)((v >> 24) & 0xFF);
            byte g = (byte)((v >> 16) & 0xFF);
            byte b = (byte)((v >> 8) & 0xFF);
            byte a = (byte)((v >> 0) & 0xFF);
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
        else if (field_type.IsEnum)
        {
            return Enum.Parse(field_type, val);
        }
        LogUtility.LogWarning("Unknonw field type:" + field_type.Name);
        return null;
    }

    /// <summary>
    /// Reads column 0 as keys and column 1 as values, starting at startline itself, and sets each
    /// public static field of T from the key that matches its name; fields without a key log a
    /// warning, and a repeated key makes Dictionary.Add throw.
    /// </summary>
    public static void LoadCSVObjectStatic<T>(string csvTable, int startline = 0)
    {
        Type type = typeof(T);
        FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
        string[,] table = SplitCsvGrid(csvTable, startline);
        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
        for (int j = 0 + startline; j <= table.GetUpperBound(1); j++)
        {
            string key = table[0, j];
            string value = table[1, j];
            if (string.IsNullOrEmpty(key))
            {
                continue;
            }
            keyValuePairs.Add(key, value);
        }
        foreach(var item in fields)
        {
            if(!keyValuePairs.ContainsKey(item.Name))
            {
                LogUtility.LogWarning(typeof(T).Name + ":Can't find filed:" + item.Name);
                continue;
            }
            item.SetValue(null, ParseTypeValue(item.FieldType, keyValuePairs[item.Name]));
        }
    }

}
