/*
 * Parses separator-delimited key/value lines into a dictionary, from a file path or from a string.
 * Lines starting with "//" are skipped, each line is split at its first separator, and the first
 * occurrence of a key wins. The path constructors read the file at once, while the parameterless
 * one needs LoadFromFile or LoadFromContent first. Save writes the dictionary back with the same
 * separator.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class ConfigFileReader
{
    static public readonly Encoding DEFAULT_ENCODING = System.Text.Encoding.UTF8;
    public const char DEFAULT_SEPARATOR = '=';
    public const string DEFAULT_NEWLINE = "\r\n";

    /// <summary>
    /// Keys use the default case-sensitive string comparer and are not trimmed.
    /// </summary>
    Dictionary<string, string> m_KeyValueDictionary = new Dictionary<string, string>();

    public ConfigFileReader()
    {
        separator = DEFAULT_SEPARATOR;
        newLine = DEFAULT_NEWLINE;
        filePath = string.Empty;
        encoding = DEFAULT_ENCODING;
        fileContent = string.Empty;
    }

    public ConfigFileReader(string filePath)
        : this(filePath, DEFAULT_SEPARATOR, DEFAULT_NEWLINE, DEFAULT_ENCODING)
    { }

    public ConfigFileReader(string filePath, char separator)
        : this(filePath, separator, DEFAULT_NEWLINE, DEFAULT_ENCODING)
    { }

    public ConfigFileReader(string filePath, char separator, string newLine, Encoding encoding)
    {
        this.filePath = filePath;
        this.separator = separator;
        this.newLine = newLine;
        this.encoding = encoding;

        // Any exception from ReadFile propagates out of the constructor.
        ReadFile();
    }

    public char separator
    {
        get;
        set;
    }

    public string newLine
    {
        get;
        set;
    }

    /// <summary>
    /// 文件名
    /// </summary>
    public string fileName
    {
        get { return System.IO.Path.GetFileName(filePath); }
    }

    public string filePath
    {
        get;
        private set;
    }

    public string fileContent
    {
        get;
        private set;
    }

    public Encoding encoding
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns a copy, so changing the array does not change the reader.
    /// </summary>
    public string[] Keys
    {
        get
        {
            int count = m_KeyValueDictionary.Count;
            string[] keys = new string[count];
            m_KeyValueDictionary.Keys.CopyTo(keys, 0);
            return keys;
        }
    }

    public void LoadFromFile(string filePath)
    {
        this.filePath = filePath;
        ReadFile();
    }

    public void LoadFromContent(string content)
    {
        this.fileContent = content;
        ReadContent();
    }

    void ReadFile()
    {
        // Paths starting with "jar:" are read through CommonTools.ReadTextAndroid. If it reports
        // an error, a stub file holding one comment line is written at that path and the reported
        // message is thrown.
        if (filePath.StartsWith("jar:"))
        {
            string exceptionInfo;
            fileContent = CommonTools.ReadTextAndroid(filePath, out exceptionInfo);
            if (!string.IsNullOrEmpty(exceptionInfo))
            {
                var sw = File.CreateText(filePath);
                sw.WriteLine("//Auto Create");
                sw.Close();

                throw new Exception(exceptionInfo);
            }

            ReadContent();
        }
        else if (File.Exists(filePath))
        {
            try
            {
                using (var reader = new StreamReader(filePath, this.encoding))
                {
                    this.fileContent = reader.ReadToEnd();
                    reader.ReadToEnd();

                    // Whitespace-only content throws here. The catch below rethrows every
                    // exception as a plain Exception prefixed "Read file error:", so the original
                    // exception type is lost.
                    if (fileContent.Trim().Length <= 0)
                    {
                        throw new Exception("Invalid ini file");
                    }

                    ReadContent();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Read file error:" + ex.Message);
            }
        }
        else
        {
            // A missing file is created holding only a comment line, and ReadContent is not
            // called, so the dictionary stays as it was.
            var sw = File.CreateText(filePath);
            sw.WriteLine("//Auto Create");
            sw.Close();
        }
    }

    void ReadContent()
    {
        // Empty content throws, which includes LoadFromContent("").
        if (string.IsNullOrEmpty(fileContent))
        {
            throw new ArgumentNullException("fileContent");
        }

        // Clearing first means a reload drops every earlier key, including keys added through the
        // indexer.
        m_KeyValueDictionary.Clear();

        if (string.IsNullOrEmpty(newLine))
        {
            newLine = DEFAULT_NEWLINE;
        }

        // An unset separator ('\0') falls back to '='.
        if (separator == default(char)) {
            separator = DEFAULT_SEPARATOR;
        }

        using (var sr = new StringReader(this.fileContent))
        {
            string line = string.Empty;
            while ((line = sr.ReadLine()) != null) {
                // Only lines whose very first characters are "//" are treated as comments; an
                // indented "  //x=1" is parsed as a key.
                if (line.StartsWith("//"))
                    continue;

                // The line is split at most once: "title=a=b" gives key "title" and value "a=b". A
                // line with no separator yields one part and is skipped. "a = b" gives key "a "
                // and value " b".
                string[] keyValue = line.Split(new char[] { separator }, 2);
                // For a duplicate key, the later line is ignored.
                if (keyValue.Length > 1 && !m_KeyValueDictionary.ContainsKey(keyValue[0]))
                {
                    m_KeyValueDictionary.Add(keyValue[0], keyValue[1]);
                }
            }
        }
    }

    public string this[string key]
    {
        get
        {
            if (m_KeyValueDictionary.ContainsKey(key))
            {
                return m_KeyValueDictionary[key];
            }
            else
            {
                throw new KeyNotFoundException(fileName + "->" + key);
            }
        }

        // The setter adds or overwrites in memory only; nothing reaches disk until Save.
        set
        {
            if (m_KeyValueDictionary.ContainsKey(key))
            {
                m_KeyValueDictionary[key] = value;
            }
            else
            {
                m_KeyValueDictionary.Add(key, value);
            }
        }
    }

    /// <summary>
    /// 是否包含某个属性
    /// </summary>
    public bool ContainsKey(string key)
    {
        return m_KeyValueDictionary.ContainsKey(key);
    }

    /// <summary>
    /// 保存到文件
    /// </summary>
    public void Save()
    {
        try
        {
            // Save rewrites the whole file with the reader's separator, drops comment lines, and
            // rethrows any exception as a plain Exception.
            using (var reader = new StreamWriter(filePath, false, this.encoding == DEFAULT_ENCODING ? new UTF8Encoding(false) : this.encoding))
            {
                foreach (var pair in m_KeyValueDictionary)
                {
                    reader.WriteLine(pair.Key + separator + pair.Value);
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Save file error:" + ex.Message);
        }
    }
}
