/*
 * Abstract base whose subclasses fill themselves in Setup from nested dictionaries of string
 * fields.
 */
using System.Collections.Generic;

public abstract class TableBase
{
    public const string FIELD_EMPTY = "0";
    public abstract void Setup(Dictionary<string, Dictionary<string, string>> dicTableObj);   
}
