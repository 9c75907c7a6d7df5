/*
 * Exception subtype whose only constructor passes its message to the base class.
 */
using System;

/// <summary>
/// Sqliteを使用するにあたって発生した例外を表すクラス
/// </summary>
public class SqliteException: Exception
{
	public SqliteException (string message): base (message)
	{
		
	}
}
