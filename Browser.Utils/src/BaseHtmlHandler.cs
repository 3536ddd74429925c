/*
 * Declares the callback signatures used when turning HTML into tables: getting a table's HTML,
 * building a DataTable from it, setting row count or columns, and rewriting one cell value. Each
 * callback receives the handler and the table name.
 */
using System.Data;
using System.Security.Cryptography;

namespace Browser.Utils
{
    public delegate string GetTableHtmlHandler(BaseHtmlHandler sender, string tableName, string html);
    public delegate DataTable TableFromHtmlHandler(BaseHtmlHandler sender,string tableName, string html);
   
    public delegate bool SetRowSelfHandler(BaseHtmlHandler sender, string tableName, int count);
    public delegate bool SetTableColumnHandler(BaseHtmlHandler sender, string tableName, DataTable tb, string html);

    public delegate string TableDataCleaningHandler(BaseHtmlHandler sender, string tableName, int field, string oldValue);

    /// <summary>
    /// HTML 表格解析处理器的基类，作为以上回调的 sender
    /// </summary>
    public abstract class BaseHtmlHandler
    {
    }
}
