/*
 * Represents one result row as a dictionary from column name to cell value; its indexer hides the
 * base one so reading an unknown column yields null instead of throwing, and assigning replaces or
 * adds the entry.
 */
using System.Collections.Generic;

/// <summary>
/// 行データ管理
/// </summary>
public class DataRow : Dictionary<string, object>
{
    /// <summary>
    /// 行へアクセス
    /// </summary>
    /// <param name="column">列の名称</param>
    /// <returns>指定したセルデータ</returns>
    public object this[string column]
    {
        get
        {
            object _result = null;

            if (this.ContainsKey(column))
            {
                _result = base[column];
            }
            return _result;
        }
        set
        {
            if (this.ContainsKey(column))
            {
                base[column] = value;
            }
            else
            {
                this.Add(column, value);
            }
        }
    }
}
