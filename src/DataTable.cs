using System;
using System.Collections.Generic;

/// <summary>
/// テーブルデータ管理
/// </summary>
public class DataTable
{
    /// <summary>
    /// テーブル構築
    /// </summary>
    public DataTable()
    {
        this.Columns = new List<string>();
        this.Rows = new List<DataRow>();
    }

    /// <summary>
    /// 列データリスト
    /// </summary>
    public List<string> Columns { get; set; }

    /// <summary>
    /// 行データリスト
    /// </summary>
    public List<DataRow> Rows { get; set; }

    /// <summary>
    /// テーブルへアクセス
    /// </summary>
    /// <param name="row">テーブルデータ</param>
    /// <returns>行データ</returns>
    public DataRow this[int row]
    {
        get
        {
            return this.Rows[row];
        }
    }

    /// <summary>
    /// テーブルへ行データを挿入
    /// </summary>
    /// <param name="values">列データ</param>
    public void AddRow(object[] values)
    {
        // The value count must match the column count, because values are assigned to columns by
        // position.
        if (values.Length != this.Columns.Count)
        {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        DataRow _row = new DataRow();
        for (int i = 0; i < values.Length; i++)
        {
            _row[this.Columns[i]] = values[i];
        }

        this.Rows.Add(_row);
    }
}
