/*
 * Tags a field with a type; CSVReader uses an enum type given here to parse int cells from enum
 * names.
 */
using System;
[AttributeUsage(AttributeTargets.Field)]
public class CSVAttribute : Attribute
{
    public Type objType;
    public CSVAttribute(Type type)
    {
        objType = type;
    }
}
