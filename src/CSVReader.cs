using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the exported CSV files. The first row names the columns, and every further row becomes a
/// map from column name to cell. Cells may be quoted to hold commas, line breaks and doubled
/// quotes.
/// </summary>
public static class CSVReader
{
    /// <summary>
    /// Reads Resources/path. A missing file logs an error and gives no rows.
    /// </summary>
    public static List<Dictionary<string, string>> Load(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("CSV file does not exist: " + path);
            return new List<Dictionary<string, string>>();
        }
        return Read(asset.text);
    }

    /// <summary>
    /// Column names are matched ignoring case. Empty rows are skipped, and missing cells are "".
    /// </summary>
    public static List<Dictionary<string, string>> Read(string csv)
    {
        var result = new List<Dictionary<string, string>>();
        List<List<string>> rows = Split(csv.TrimStart('\uFEFF'));
        for (int r = 1; r < rows.Count; r++)
        {
            if (rows[r].TrueForAll(string.IsNullOrEmpty)) continue;

            var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int c = 0; c < rows[0].Count; c++)
            {
                row[rows[0][c].Trim()] = c < rows[r].Count ? rows[r][c] : string.Empty;
            }
            result.Add(row);
        }
        return result;
    }

    /// <summary>
    /// The cell of the named column, or "" when there is no such column.
    /// </summary>
    public static string Cell(Dictionary<string, string> row, string column)
    {
        string cell;
        return row.TryGetValue(column, out cell) ? cell : string.Empty;
    }

    /// <summary>
    /// The row's language columns as one text, keyed by language identifier. Null when every
    /// language cell is empty.
    /// </summary>
    public static Text_Localized GetText(Dictionary<string, string> row)
    {
        Text_Localized text = null;
        foreach (var cell in row)
        {
            if (string.IsNullOrEmpty(cell.Value) || !Supported_Languages.LanguageNameSupported(cell.Key)) continue;

            if (text == null) text = new Text_Localized();
            text.SetText(Supported_Languages.GetLanguageIdentifier(cell.Key), cell.Value);
        }
        return text;
    }

    /// <summary>
    /// Splits on commas and line breaks outside quotes. Quotes stay in the cell until
    /// RemoveCSVErrors strips the outer pair and collapses doubled ones.
    /// </summary>
    private static List<List<string>> Split(string csv)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new System.Text.StringBuilder();
        bool quoted = false;

        foreach (char c in csv + "\n")
        {
            if (c == '"') quoted = !quoted;

            if (quoted || (c != ',' && c != '\n'))
            {
                if (c != '\r') cell.Append(c);
                continue;
            }

            row.Add(cell.ToString().RemoveCSVErrors(true, true, true));
            cell.Length = 0;
            if (c == '\n')
            {
                rows.Add(row);
                row = new List<string>();
            }
        }
        return rows;
    }
}
