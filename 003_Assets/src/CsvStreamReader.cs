using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads a whole CSV file into rows of cells. Rows and columns count from 1, row 1 being the
/// header; a cell outside the file reads as an empty string. Quoted cells may hold commas, line
/// breaks and doubled quotes; blank lines are skipped.
/// </summary>
public class CsvStreamReader
{
    private readonly List<List<string>> m_Rows = new List<List<string>>();

    public CsvStreamReader(string path) : this(path, Encoding.UTF8)
    {
    }

    public CsvStreamReader(string path, Encoding encoding)
    {
        Parse(File.ReadAllText(path, encoding));
    }

    public int RowCount
    {
        get { return m_Rows.Count; }
    }

    public string this[int row, int col]
    {
        get
        {
            if (row < 1 || row > m_Rows.Count)
                return string.Empty;
            List<string> cells = m_Rows[row - 1];
            if (col < 1 || col > cells.Count)
                return string.Empty;
            return cells[col - 1];
        }
    }

    private void Parse(string text)
    {
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"')
                    cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    cell.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(cell.ToString());
                cell.Length = 0;
            }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                EndRow(row, cell);
                row = new List<string>();
            }
            else
            {
                cell.Append(c);
            }
        }
        EndRow(row, cell);
    }

    private void EndRow(List<string> row, StringBuilder cell)
    {
        row.Add(cell.ToString());
        cell.Length = 0;
        if (row.Count > 1 || row[0].Length > 0)
            m_Rows.Add(row);
    }
}
