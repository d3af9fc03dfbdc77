/*
 * Merges two CSV text assets into one file when the component starts, adding to each row of the
 * keys table the translation columns whose first field equals that row's third field. ReadCsv
 * splits the text into lines, and ParseCsvLine splits each line on commas that fall outside
 * quotes. MergeCsvFiles joins the two headers, then extends each key row with its matched
 * translations or with blank cells. WriteCsv quotes fields where needed and writes the result
 * under Application.dataPath, adding ".csv" to the name.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class CsvMerger : MonoBehaviour
{
    [Header("CSV File References")]
    public TextAsset keysFile;
    public TextAsset translationsFile;
    public string destinationFile;

    public void MergeCsvFiles()
    {
        // destinationFile is a path relative to Application.dataPath, given without an extension,
        // because WriteCsv appends ".csv" itself.
        if (keysFile == null || translationsFile == null || string.IsNullOrEmpty(destinationFile))
        {
            Debug.LogError("Необходимо указать все файлы и путь для сохранения.");
            return;
        }

        var keysData = ReadCsv(keysFile.text); // Ключи
        if (keysData.Count == 0)
        {
            Debug.LogError("Файл с ключами пуст или имеет неверный формат.");
            return;
        }

        var translationsData = ReadCsv(translationsFile.text); // Переводы
        if (translationsData.Count == 0)
        {
            Debug.LogError("Файл с переводами пуст или имеет неверный формат.");
            return;
        }

        var headersKeys = keysData[0];
        // The key table is joined on its third column (index 2), so its header needs at least
        // three columns.
        if (headersKeys.Count < 3)
        {
            Debug.LogError("Файл с ключами имеет недостаточно колонок.");
            return;
        }

        // keysData has at least one row here, so GetRange(1, Count - 1) is valid; a file with only
        // a header gives an empty list.
        var keysDataRows = keysData.GetRange(1, keysData.Count - 1); // Удаляем шапку

        var headersTranslations = translationsData[0];
        var translationsDataRows = translationsData.GetRange(1, translationsData.Count - 1); // Удаляем шапку

        // ParseCsvLine returns at least one field for any line, so this never underflows; the
        // header "id,en,de" gives ["en", "de"].
        var additionalColumnsHeaders = headersTranslations.GetRange(1, headersTranslations.Count - 1); // Пропускаем id
        var translationsDict = new Dictionary<string, List<string>>();

        // Заполняем словарь переводами
        foreach (var row in translationsDataRows)
        {
            // For a duplicated id the first row is kept and later rows are ignored.
            if (row.Count > 0 && !translationsDict.ContainsKey(row[0]))
            {
                // The row's field count is not checked against the header, so a short or long
                // translation row gives a merged row of the same odd length.
                translationsDict[row[0]] = row.GetRange(1, row.Count - 1);
            }
        }

        // Добавляем новые колонки в шапку ключей
        var mergedData = new List<List<string>>();
        var mergedHeader = new List<string>(headersKeys);
        mergedHeader.AddRange(additionalColumnsHeaders);
        mergedData.Add(mergedHeader);

        // Объединяем данные
        foreach (var keyRow in keysDataRows)
        {
            if (keyRow.Count < 3) // Пропускаем, если недостаточно данных
            {
                Debug.LogWarning("Пропущена строка из-за недостаточного количества колонок.");
                continue;
            }

            // Example: key row "a,b,greeting" with translation row "greeting,Hello,Hallo" becomes
            // "a,b,greeting,Hello,Hallo".
            var rowId = keyRow[2];
            var mergedRow = new List<string>(keyRow);

            if (translationsDict.TryGetValue(rowId, out var additionalData))
            {
                mergedRow.AddRange(additionalData);
            }
            else
            {
                // This is an array of nulls, which WriteCsv writes as empty fields, so with two
                // extra columns an unmatched row ends in ",,".
                mergedRow.AddRange(new string[additionalColumnsHeaders.Count]); // Пустые колонки для новых данных
            }

            mergedData.Add(mergedRow);
        }

        // Записываем результат в файл
        WriteCsv(destinationFile, mergedData);
        Debug.Log($"Файл успешно сохранён в {destinationFile}");
    }

    private static List<List<string>> ReadCsv(string csvContent)
    {
        var data = new List<List<string>>();

        using (var reader = new StringReader(csvContent))
        {
            string line;
            // Parsing is done line by line, so a quoted field that contains a line break is split
            // into two rows.
            while ((line = reader.ReadLine()) != null)
            {
                var row = ParseCsvLine(line); // Парсим строку с учётом кавычек
                data.Add(row);
            }
        }

        return data;
    }

    private static List<string> ParseCsvLine(string line)
    {
        var fields = new List<string>();
        var currentField = "";
        bool insideQuotes = false;

        foreach (var c in line)
        {
            // Quote characters only switch state and are dropped, so "a""b" is read as ab.
            if (c == '"')
            {
                insideQuotes = !insideQuotes;
            }
            else if (c == ',' && !insideQuotes)
            {
                fields.Add(currentField);
                currentField = "";
            }
            else
            {
                currentField += c;
            }
        }

        // The last field is always added, so "a," gives two fields and an empty line gives one
        // empty field.
        fields.Add(currentField); // Добавляем последнее поле
        return fields;
    }

    private static void WriteCsv(string filePath, List<List<string>> rows)
    {
        // StreamWriter replaces any existing file; "Loc/merged" is written to
        // <dataPath>/Loc/merged.csv.
        using (var writer = new StreamWriter(Path.Combine(Application.dataPath, filePath + ".csv")))
        {
            foreach (var row in rows)
            {
                if (row == null || row.Count == 0)
                {
                    Debug.LogWarning("Пропущена пустая строка.");
                    continue;
                }

                var line = string.Join(",", row.Select(field =>
                {
                    // Экранируем каждое поле
                    if (field == null) field = "";
                    // A field containing a comma, quote or line feed is wrapped in quotes with its
                    // inner quotes doubled, so He said "hi" becomes "He said ""hi""".
                    return field.Contains(",") || field.Contains("\"") || field.Contains("\n")
                        ? $"\"{field.Replace("\"", "\"\"")}\""
                        : field;
                }));

                writer.WriteLine(line);
            }
        }
    }

    /// <summary>
    /// The merge runs and writes its file whenever this component's Start runs.
    /// </summary>
    private void Start()
    {
        MergeCsvFiles();
    }
}
