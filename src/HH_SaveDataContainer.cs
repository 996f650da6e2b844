/*
 * Holds three string-keyed dictionaries of ints, floats and strings and converts them to a single
 * text with a one-digit checksum prefix, and back. Writing builds that text, XORs every character
 * with a fixed value and swaps it into place through a temporary file. Loading reverses the XOR,
 * checks the digit and parses, falling back from the file to its backup and finally to a freshly
 * created empty file. The static FirstRun flag only changes what RecreateFile shows the user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HH_SaveDataContainer
{
    public Dictionary<string, int> IntDataEntries = new Dictionary<string, int>();
    public Dictionary<string, float> FloatDataEntries = new Dictionary<string, float>();
    public Dictionary<string, string> StringDataEntries = new Dictionary<string, string>();

    public static bool FirstRun = false;

    /// <summary>
    /// Writes the checksummed text without the XOR step. Errors are logged, not thrown.
    /// </summary>
    public void Save(string path)
    {
        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                string s = ConvertToString(this);
                StreamWriter sw = new StreamWriter(fs);
                for (int i = 0; i < s.Length; i++)
                {
                    sw.Write(s[i]);
                }
                sw.Flush();
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Writing to a temporary file and swapping it in leaves the previous contents as the backup,
    /// so a failed write keeps the old file intact. Saves of one container, from the main thread and
    /// the save worker, run one at a time, since they share the temporary file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void SaveAndEncrypt(string path)
    {
        string temp = path + "_temp";
        try
        {
            using (FileStream fs = new FileStream(temp, FileMode.Create))
            {
                string s = EncryptDecryptString(ConvertToString(this));
                StreamWriter sw = new StreamWriter(fs);
                for (int i = 0; i < s.Length; i++)
                {
                    sw.Write(s[i]);
                }
                sw.Flush();
            }
            // File.Replace needs the destination to exist. LoadAndDecrypt creates any missing file
            // during load, so the file is there by the time saves begin.
            File.Replace(temp, path, path + "_backup");
            File.SetAttributes(path + "_backup", FileAttributes.Hidden);
            File.SetAttributes(path, FileAttributes.Normal);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// The format is an int section, a float section and a string section, separated by '²'. Within
    /// a section, pairs are written as key■value and joined by '■'. For ints {a:5}, no floats and
    /// strings {n:x}, the body is "a■5²²n■x", prefixed with its checksum digit. Keys and values
    /// must not contain '■' or '²', or parsing splits them differently.
    /// </summary>
    private static string ConvertToString(HH_SaveDataContainer container)
    {
        string result = string.Empty;

        int intLength = container.IntDataEntries.Count;
        int floatLength = container.FloatDataEntries.Count;
        int stringLength = container.StringDataEntries.Count;

        string[] intKeys = new string[intLength];
        string[] floatKeys = new string[floatLength];
        string[] stringKeys = new string[stringLength];
        // Dictionary Keys and Values enumerate in the same order, so index i pairs each key with
        // its value.
        container.IntDataEntries.Keys.CopyTo(intKeys, 0);
        container.FloatDataEntries.Keys.CopyTo(floatKeys, 0);
        container.StringDataEntries.Keys.CopyTo(stringKeys, 0);

        int[] intValues = new int[intLength];
        float[] floatValues = new float[floatLength];
        string[] stringValues = new string[stringLength];
        container.IntDataEntries.Values.CopyTo(intValues, 0);
        container.FloatDataEntries.Values.CopyTo(floatValues, 0);
        container.StringDataEntries.Values.CopyTo(stringValues, 0);

        for (int i = 0; i < intLength; i++)
        {
            result += intKeys[i];
            result += '■';
            result += intValues[i];
            if (i != intLength - 1)
                result += '■';
        }

        result += '²';

        for (int i = 0; i < floatLength; i++)
        {
            result += floatKeys[i];
            result += '■';
            // Invariant culture keeps the decimal point the same whatever the device locale,
            // matching the invariant parse in ParseString.
            result += floatValues[i].ToString(CultureInfo.InvariantCulture);
            if (i != floatLength - 1)
                result += '■';
        }

        result += '²';

        for (int i = 0; i < stringLength; i++)
        {
            result += stringKeys[i];
            result += '■';
            result += stringValues[i];
            if (i != stringLength - 1)
                result += '■';
        }
        
        result = GetComplexStringParity(result).ToString() + result;

        return result;
    }

    /// <summary>
    /// The first character must be the checksum digit of the rest of the text; a mismatch throws.
    /// Section state moves from 0 (ints) to 1 (floats) to 2 (strings) at each '²'. An empty string
    /// throws unless canBeEmpty, in which case the loop never runs and an empty container results.
    /// </summary>
    private static HH_SaveDataContainer ParseString(string data, bool canBeEmpty = false)
    {
        HH_SaveDataContainer result = new HH_SaveDataContainer();
        string key = string.Empty;
        string value = string.Empty;
        int state = 0;
        bool isKey = true;

        if (!string.IsNullOrEmpty(data))
        {
            if (int.Parse(data[0].ToString()) != GetComplexStringParity(data, 1))
                throw new Exception("Parity of this file is not valid!");
        }
        else if (!canBeEmpty)
            throw new Exception("File is empty.");

        for (int i = 1; i < data.Length; i++)
        {
            char c = data[i];
            // The last character closes the final value; it is a '²' when the string section is
            // empty.
            if (c == '■' || c == '²' || i == data.Length-1)
            {
                // '²' always starts a key. '■' flips between key and value, so reaching a key
                // position means a full pair has been read and is stored.
                if (c == '²')
                    isKey = true;
                else
                    isKey = !isKey;

                if (isKey)
                {
                    if (key != string.Empty)
                    {
                        // A last character other than '²' is not yet in value, so it is appended
                        // here before storing.
                        if (i == data.Length-1 && c != '²')
                            value += c;                     

                        switch (state)
                        {
                            case 0:
                                result.IntDataEntries.Add(key, int.Parse(value));
                                break;
                            case 1:
                                result.FloatDataEntries.Add(key, float.Parse(value, CultureInfo.InvariantCulture));
                                break;
                            default:
                                result.StringDataEntries.Add(key, value);
                                break;
                        }

                        key = string.Empty;
                        value = string.Empty;
                    }
                }
                if (c == '²')
                    state++;
            }
            else if (isKey)
                key += c;
            else
                value += c;
        }

        return result;
    }

    /// <summary>
    /// Checksum j XORs every (1+2j)th character from startIndex: every character for j=0, every
    /// third for j=1 and every fifth for j=2. The low bit of each becomes bit j, giving 0 to 7. For
    /// "ab", j=0 gives 'a'^'b' = 3, so bit 0 is set; the other two never reach their period, so the
    /// result is 1.
    /// </summary>
    private static int GetComplexStringParity(string data, int startIndex = 0)
    {
        const int NUM_OF_CHECKSUMS = 3;

        int[] parityArr = new int[NUM_OF_CHECKSUMS];
        int[] periodArr = new int[NUM_OF_CHECKSUMS];

        for (int i = 0; i < NUM_OF_CHECKSUMS; i++)
        {
            parityArr[i] = 0;
            periodArr[i] = 0;
        }
        int result = 0;

        for (int i = startIndex; i < data.Length; i++)
        {
            for (int j = 0; j < NUM_OF_CHECKSUMS; j++)
            {
                periodArr[j] = (periodArr[j] + 1) % (1 + 2 * j);
                if (periodArr[j] == 0)
                    parityArr[j] ^= data[i];
            }
        }

        for (int j = 0; j < NUM_OF_CHECKSUMS; j++)
        {
            result |= (parityArr[j] % 2) << j;
        }

        return result % 10;
    }

    /// <summary>
    /// Any failure opening, reading, checking or parsing the main file moves on to the "_backup"
    /// file. If that also fails, the file is recreated empty and parsed with empty allowed, giving
    /// an empty container.
    /// </summary>
    public static HH_SaveDataContainer LoadAndDecrypt(string path)
    {
        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                return LoadFromText(EncryptDecryptStream(fs), false);
            }
        }
        catch (Exception)
        {
            try
            {
                using (FileStream fs = new FileStream(path + "_backup", FileMode.Open))
                {
                    return LoadFromText(EncryptDecryptStream(fs), false);
                }
            }
            catch (Exception)
            {
                RecreateFile(path);
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    return LoadFromText(EncryptDecryptStream(fs), true);
                }
            }
        }
    }

    public static HH_SaveDataContainer LoadFromText(string text, bool canBeEmpty = false)
    {
        return ParseString(text, canBeEmpty);
    }

    /// <summary>
    /// Deletes any existing file and leaves a zero-length file in its place. The on-screen language
    /// screen or broken-file message depends on FirstRun and leaveMessage.
    /// </summary>
    public static void RecreateFile(string path, bool leaveMessage = false)
    {
        if (FirstRun)
        {
            HH_UIController.ShowLanguageScreen();
        }
        else if (leaveMessage)
            HH_UIController.LeaveMessage(HH_Constants.ProfileFileBrokenText);

        if (HH_UIController.Instance)
            HH_UIController.Instance.ShowWaitedMessage();

        Debug.Log("Recreating the file at " + path);

        if (File.Exists(path))
            File.Delete(path);

        StreamWriter sw = File.CreateText(path);
        sw.Close();
    }

    /// <summary>
    /// Reads from the start of the stream. ReadLine drops line-break characters, so the text is the
    /// file's lines joined without them. XOR with the same constant is its own inverse, so this
    /// both decodes and encodes.
    /// </summary>
    public static string EncryptDecryptStream(Stream stream)
    {
        if (!stream.CanRead)
        {
            Debug.LogError("stream.CanRead = false");
            return null;
        }

        stream.Seek(0, SeekOrigin.Begin);

        StreamReader sr = new StreamReader(stream);

        string text = string.Empty;
        while (!sr.EndOfStream)
        {
            text += sr.ReadLine();
        }

        string result = string.Empty;
        for (int i = 0; i < text.Length; i++)
        {
            result += (char)(text[i] ^ 129);
        }

        return result;
    }

    /// <summary>
    /// Applying this twice returns the input, so the same method serves SaveAndEncrypt and
    /// decoding.
    /// </summary>
    public static string EncryptDecryptString(string input)
    {
        string result = string.Empty;
        for (int i = 0; i < input.Length; i++)
        {
            result += (char)(input[i] ^ 129);
        }
        return result;
    }
}
