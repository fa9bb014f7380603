/*
 * Wraps a Mono.Data.Sqlite connection to a database file copied from StreamingAssets into
 * persistentDataPath, with lazily created static instances for the game-config and player
 * databases. Each query helper builds SQL text from table and column names, binds values as @p0,
 * @p1… parameters, and runs it through ExecuteQuery. ExecuteQuery keeps the latest command and
 * reader in fields so CloseConnection can release them. Callers read results from the returned
 * reader; for inserts, updates, deletes and table creation, the statement runs when the reader is
 * created.
 */
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.IO;

public class SqliteConnector
{
    /// <summary>
    /// The source copies ship in StreamingAssets, while the working copies that the connection
    /// opens live under persistentDataPath.
    /// </summary>
    public readonly static string DB_ROOT_PATH = Application.streamingAssetsPath + "/Database/";
    public readonly static string DB_COPY_PATH = Application.persistentDataPath + "/Database/";

    /// <summary>
    /// These are created on first read of DBGameConfig and DBPlayerInfo. Setting one to null
    /// through its setter makes the next read reconnect.
    /// </summary>
    private static SqliteConnector dbGC;//游戏配置数据库
    private static SqliteConnector dbPI;//玩家数据库

    //数据库连接定义  
    private SqliteConnection dbConnection;
    //SQL命令的定义,用于操作数据。
    private SqliteCommand dbCommand;
    //数据读取器,用于读取数据库表单的信息
    private SqliteDataReader dataReader;


    //构造函数-连接数据库  
    public SqliteConnector(string dbName)
    {
        try
        {
            string connectionString = string.Empty;
            // The connection string is "URI=file:" followed by the absolute path of the copy.
            connectionString = "URI=file:";
            if (!Directory.Exists(DB_COPY_PATH))
            {
                Directory.CreateDirectory(DB_COPY_PATH);
            }
            // The source file is read through WWW with a blocking wait loop, the same approach
            // ReadTextAndroid describes for Android StreamingAssets.
            WWW stream = new WWW(DB_ROOT_PATH + dbName);
            while (!stream.isDone) { }
            // On first run the file is copied. Later runs compare MD5 hashes and overwrite a
            // changed copy, except for the player database, whose local copy is never replaced
            // once it exists, so its local changes are kept.
            if (!File.Exists(DB_COPY_PATH + dbName))
            {
                File.WriteAllBytes(DB_COPY_PATH + dbName, stream.bytes);
            }
            else
            {
                string copyMd5 = CommonTools.GetFileMD5Code(DB_COPY_PATH + dbName);
                string originMd5 = CommonTools.GetBytesMD5(stream.bytes);
                Debug.Log("Copy MD5:" + copyMd5);
                Debug.Log("Origin MD5:" + originMd5);
                if (copyMd5 != originMd5 && dbName != "EndlessWinter.db")
                {
                    File.WriteAllBytes(DB_COPY_PATH + dbName, stream.bytes);
                }
            }
            dbConnection = new SqliteConnection(connectionString + DB_COPY_PATH + dbName);
            dbConnection.Open(); //Open connection to the database. 
        }
        catch (SqliteException error)
        {
            // Only SqliteException is caught, so an IO error during copying propagates, and a
            // failed open is only logged.
            Debug.LogError(error.Message);
        }
    }

    /// <summary>
    /// 游戏配置数据属性
    /// </summary>
    public static SqliteConnector DBGameConfig
    {
        get
        {
            if (dbGC == null)
            {
                //连接数据库  
                dbGC = new SqliteConnector("GameConfig.db");
            }

            return dbGC;
        }
        set
        {
            dbGC = value;
        }
    }

    /// <summary>
    /// 玩家数据属性
    /// </summary>
    public static SqliteConnector DBPlayerInfo
    {
        get
        {
            if (dbPI == null)
            {
                //连接数据库  
                dbPI = new SqliteConnector("EndlessWinter.db");
            }

            return dbPI;
        }
        set
        {
            dbPI = value;
        }
    }


    /// <summary>
    /// 数据查询
    /// </summary>
    /// <param name="queryString"></param>
    /// <returns></returns>
    public SqliteDataReader ExecuteQuery(string queryString)
    {
        // Each call replaces dbCommand and dataReader, so CloseConnection reaches only the most
        // recent pair; earlier readers must be closed by whoever used them.
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = queryString;
        dataReader = dbCommand.ExecuteReader();
        return dataReader;
    }

    /// <summary>
    /// 带参数的数据查询，参数名为@p0,@p1...
    /// </summary>
    /// <param name="queryString"></param>
    /// <param name="parameterValues"></param>
    /// <returns></returns>
    private SqliteDataReader ExecuteQuery(string queryString, List<string> parameterValues)
    {
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = queryString;
        for (int i = 0; i < parameterValues.Count; i++)
        {
            // Values bind by position as @p0, @p1…, so the query text must use those names in the
            // same order. A null value is bound as an empty string.
            dbCommand.Parameters.Add(new SqliteParameter("@p" + i, parameterValues[i] ?? string.Empty));
        }
        dataReader = dbCommand.ExecuteReader();
        return dataReader;
    }

    /// <summary>
    /// 关闭数据库
    /// </summary>
    public void CloseConnection()
    {
        //Cancel the database execution  
        if (dbCommand != null)
            dbCommand.Cancel();
        // The order is: cancel the command, close the reader, then close the connection. After
        // this the instance cannot run queries, and the static property keeps returning it until
        // it is set to null.
        dbCommand = null;
        //Close the datareader
        if (dataReader != null)
            dataReader.Close();
        dataReader = null;

        //Close the Connection  
        if (dbConnection != null)
            dbConnection.Close();
        dbConnection = null;
    }

    /// <summary>
    /// 读取整个数据库表
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public SqliteDataReader ReadFullTable(string tableName)
    {
        string query = "SELECT * FROM " + tableName;
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 插入数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public SqliteDataReader InsertValues(string tableName, string[] values)
    {
        // The full-table read is used only to learn the column count; its reader and command are
        // released before the insert is built.
        SqliteDataReader fullTableReader = ReadFullTable(tableName);
        int fieldCount = fullTableReader.FieldCount;
        fullTableReader.Close();
        dbCommand.Dispose();
        if (values.Length != fieldCount)
        {
            throw new SqliteException("values.Length!=fieldCount");
        }
        List<string> parameterValues = new List<string>(values);
        // For three values the text is "INSERT INTO T VALUES (@p0, @p1, @p2 )", with the values
        // bound in column order.
        string query = "INSERT INTO " + tableName + " VALUES (@p0";
        for (int i = 1; i < values.Length; i++)
        {
            query += ", @p" + i;
        }
        query += " )";
        return ExecuteQuery(query, parameterValues);
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="colNames"></param>
    /// <param name="colValues"></param>
    /// <returns></returns>
    public SqliteDataReader UpdateValues(string tableName, string[] colNames, string[] colValues, string key, string operation, string value)
    {
        if (colNames.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length");
        }
        List<string> parameterValues = new List<string>(colValues);
        // colNames needs at least one entry. The columns take @p0 to @p(n-1) and the WHERE value
        // takes @pn: names {a,b}, key "id" and operation "=" give "UPDATE T SET a=@p0, b=@p1 WHERE
        // id=@p2". Names, key and operation go into the text as given.
        string query = "UPDATE " + tableName + " SET " + colNames[0] + "=@p0";
        for (int i = 1; i < colValues.Length; i++)
        {
            query += ", " + colNames[i] + "=@p" + i;
        }
        parameterValues.Add(value);
        query += " WHERE " + key + operation + "@p" + colValues.Length;
        return ExecuteQuery(query, parameterValues);
    }

    /// <summary>
    /// 删除数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="colNames"></param>
    /// <param name="operations"></param>
    /// <param name="colValues"></param>
    /// <returns></returns>
    public SqliteDataReader DeleteValuesOR(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
        }
        List<string> parameterValues = new List<string>(colValues);
        // Each operation is an SQL comparison such as "=" or "<": names {a,b} with {"=","<"} give
        // "WHERE a=@p0 OR b<@p1", which deletes rows matching any condition. The arrays must be
        // non-empty and equal in length.
        string query = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + "@p0";
        for (int i = 1; i < colValues.Length; i++)
        {
            query += " OR " + colNames[i] + operations[i] + "@p" + i;
        }
        return ExecuteQuery(query, parameterValues);
    }

    public SqliteDataReader DeleteValuesAND(string tableName, string[] colNames, string[] operations, string[] colValues)
    {
        if (colNames.Length != colValues.Length || operations.Length != colNames.Length || operations.Length != colValues.Length)
        {
            throw new SqliteException("colNames.Length!=colValues.Length || operations.Length!=colNames.Length || operations.Length!=colValues.Length");
        }
        List<string> parameterValues = new List<string>(colValues);
        // This works like DeleteValuesOR, but rows must match every condition: "WHERE a=@p0 AND
        // b<@p1".
        string query = "DELETE FROM " + tableName + " WHERE " + colNames[0] + operations[0] + "@p0";
        for (int i = 1; i < colValues.Length; i++)
        {
            query += " AND " + colNames[i] + operations[i] + "@p" + i;
        }
        return ExecuteQuery(query, parameterValues);
    }

    /// <summary>
    /// 创建新数据表
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="colNames"></param>
    /// <param name="colTypes"></param>
    /// <returns></returns>
    public SqliteDataReader CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        // Names and types pair by index: {id,name} with {INTEGER,TEXT} give "CREATE TABLE T( id
        // INTEGER, name TEXT  ) ". Nothing is parameterized, and colTypes needs at least as many
        // entries as colNames.
        string query = "CREATE TABLE " + tableName + "( " + colNames[0] + " " + colTypes[0];
        for (int i = 1; i < colNames.Length; i++)
        {
            query += ", " + colNames[i] + " " + colTypes[i];
        }
        query += "  ) ";
        return ExecuteQuery(query);
    }

    /// <summary>
    /// 从数据表中选择数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="items"></param>
    /// <param name="colNames"></param>
    /// <param name="operations"></param>
    /// <param name="colValues"></param>
    /// <returns></returns>
    public SqliteDataReader ReadTable(string tableName, string[] items, string[] colNames, string[] operations, string[] colValues)
    {
        // items are the selected columns. Lengths are not compared, so operations and colValues
        // need at least as many entries as colNames, and colNames needs at least one.
        string query = "SELECT " + items[0];
        for (int i = 1; i < items.Length; i++)
        {
            query += ", " + items[i];
        }
        List<string> parameterValues = new List<string>();
        parameterValues.Add(colValues[0]);
        // Conditions are joined with AND: items {name}, columns {id,lvl} and operations {"=",">"}
        // give "SELECT name FROM T WHERE id = @p0 AND lvl > @p1 ".
        query += " FROM " + tableName + " WHERE " + colNames[0] + " " + operations[0] + " @p0";
        for (int i = 1; i < colNames.Length; i++)
        {
            parameterValues.Add(colValues[i]);
            query += " AND " + colNames[i] + " " + operations[i] + " @p" + i + " ";
        }
        return ExecuteQuery(query, parameterValues);
    }
}
