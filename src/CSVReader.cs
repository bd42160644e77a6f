/*
 * Splits one CSV text into rows of field strings in a single pass over the characters, tracking
 * whether the parser is inside quotes. Outside quotes, commas end fields and CR, LF or CRLF end
 * rows. Inside quotes every character is kept, and a doubled quote stands for one quote. The last
 * character is handled on its own, so the look-ahead at the next character never reads past the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class CSVReader
{
    private enum ParsingMode
    {
        None,
        OutQuote,
        InQuote
    }

    /// <summary>
    /// CSVファイルを解析する
    /// 引数src：CSVファイルから取得する一つの文字列
    /// 戻り値：行ごとに区切られた文字列のリスト
    /// </summary>
    public static List<List<string>> ParseCSV(string src)
    {
        var parsedData = new List<List<string>>();

        var oneRowData = new List<string>();
        var oneData = new StringBuilder();

        var mode = ParsingMode.OutQuote;
        // Set after each row break so that whitespace, blank lines and leading spaces of the next
        // row's first field are dropped until a visible character appears.
        var isReadToNextCharacter = false;
        var whitespaceRegex = new Regex(@"\s");
        for (int i = 0, maxCount = src.Length; i < maxCount; i++)
        {
            var character = src[i];

            //空白文字を読み飛ばす
            if (isReadToNextCharacter)
            {
                if (whitespaceRegex.IsMatch(character.ToString()))
                {
                    continue;
                }

                isReadToNextCharacter = false;
            }

            //最終文字だった場合
            if (i + 1 == maxCount)
            {
                // In InQuote a closing quote as the very last character is dropped, not appended,
                // so "\"x\"" yields [[x]].
                switch (mode)
                {
                    case ParsingMode.InQuote:
                        if (character != '"')
                        {
                            oneData.Append(character);
                        }
                        oneRowData.Add(oneData.ToString());
                        parsedData.Add(oneRowData);
                        return parsedData;
                    case ParsingMode.OutQuote:
                        //最終文字が"," の場合にoneDataが空のままになっていたので空文字列を挿入する
                        if (character == ',')
                        {
                            oneRowData.Add(oneData.ToString());
                            oneRowData.Add(string.Empty);
                            parsedData.Add(oneRowData);
                            return parsedData;
                        }
                        else
                        {
                            if (oneRowData.Count == 0 && oneData.Length == 0 && string.Empty.Equals(character.ToString().Trim()))
                            {
                                //文頭に空文字列を挿入しない
                                //改行コードをSplitで区切った時に解析できなくなるため、この処理を入れている
                                return parsedData;
                            }

                            // A final line break ends the row and is not added to the text.
                            if (character != '\n' && character != '\r')
                            {
                                oneData.Append(character);
                            }
                            oneRowData.Add(oneData.ToString());
                            parsedData.Add(oneRowData);
                            return parsedData;
                        }
                }
            }

            //現在の文字の先読み
            var foreCharacter = src[i + 1];
            switch (mode)
            {
                case ParsingMode.OutQuote:
                    //現在地'\"'の場合
                    if (character == '"')
                    {
                        // The quote itself is not stored, and a quote in the middle of unquoted
                        // text also opens a quoted section, so a"b,c" gives the one field ab,c.
                        mode = ParsingMode.InQuote;
                    }
                    else
                    {
                        //現在地が,だった場合
                        if (character == ',')
                        {
                            oneRowData.Add(oneData.ToString());
                            oneData.Remove(0, oneData.Length);
                        }
                        //\r\nだった場合
                        else if (character == '\r' && foreCharacter == '\n')
                        {
                            oneRowData.Add(oneData.ToString());
                            parsedData.Add(oneRowData);
                            oneRowData = new List<string>();
                            oneData.Remove(0, oneData.Length);
                            // Skipping the LF makes a CRLF pair end one row, not two.
                            i++;//\nの分を＋する
                            isReadToNextCharacter = true;
                        }
                        //\nだった場合
                        else if (character == '\n' || character == '\r')
                        {
                            oneRowData.Add(oneData.ToString());
                            parsedData.Add(oneRowData);
                            oneRowData = new List<string>();
                            oneData.Remove(0, oneData.Length);
                            isReadToNextCharacter = true;
                        }
                        else
                        {
                            oneData.Append(character);
                        }
                    }
                    break;
                case ParsingMode.InQuote:
                    //「"」の最終確認
                    if (character == '"' && foreCharacter != '"')
                    {
                        mode = ParsingMode.OutQuote;
                    }
                    else
                    {
                        //「""」のエスケープ対応
                        if (character == '"' && foreCharacter == '"')
                        {
                            oneData.Append('"');
                            // Skips the second quote of the pair, so "x""y" yields x"y.
                            i++;
                        }
                        else
                        {
                            oneData.Append(character);
                        }
                    }
                    break;
            }
        }

        // Reached when the final character was consumed by the CRLF step or the doubled-quote
        // step, or was skipped as whitespace; only rows already added to parsedData are returned,
        // so "a\r\n" gives [[a]].
        return parsedData;
    }
}
