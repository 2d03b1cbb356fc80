/*
 * Splits a text asset into rows on '\n' and each row into tab-separated columns. It skips the
 * header lines and any empty lines and removes every double quote.
 */
using System;
using UnityEngine;
using com.dravevik.general;

namespace com.dravevik.general.utils
{
public static class FileUtils
{
    	
    public static string[][] ParseCSV(TextAsset textFile, int headerLinesNum = 1) 
    {
        var parsedData = new string[0][];
        string[] lines = textFile.text.Split('\n');
        int numOfNonEmptyLines = 0;
        // The first pass counts the non-empty lines after the header so the result array can be
        // sized exactly. The second pass must skip the same lines. For example, 1 header line and
        // 4 lines with one blank gives 3 rows.
        for(int i = headerLinesNum; i < lines.Length; ++i)
        {
            if(!string.IsNullOrEmpty(lines[i]))
            {
                numOfNonEmptyLines ++;
            }
        }
        parsedData = new string[numOfNonEmptyLines][];

        int ctr = 0;
        for(int i = headerLinesNum; i < lines.Length; i++) 
        {
            if (string.IsNullOrEmpty (lines [i]))
                continue;

            var columns = lines[i].Replace("\"", string.Empty).Split('\t');
            parsedData[ctr] = columns;
            ctr++;
        }

        return parsedData;
    }
}
}
