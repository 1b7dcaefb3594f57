/*
 * @file OlsImageDescription.cs
 * @brief D3Viewer 3D image data load&save
 * @date 2004/07/08 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Collections;

    /// <summary>
    /// Olympus Lsm 形式の出力 tiff ファイルに付与されている、記述部を
    /// 取り扱うクラス。
    /// </summary>
    internal class OlsImageDescription
    {
        /// <summary>
        /// Maps each section header, brackets included (such as "[Acquisition Parameters]"), to a
        /// Hashtable of key-to-value strings. Lookups are case-sensitive.
        /// </summary>
        private Hashtable descriptionTable;
        /// <summary>
        /// Stays null unless a [Description] block is closed by [Description End].
        /// </summary>
        private string comment;

        public static string Section_VersionInfo
        {
            get { return "[Version Info]"; }
        }

        public static string Section_AcquisitionParameters
        {
            get { return "[Acquisition Parameters]"; }
        }

        public static string Section_AcquisitionParameters2
        {
            get { return "[Acquisition Parameters 2]"; }
        }

        public static string Section_Data2Info
        {
            get { return "[Data 2 Info]"; }
        }

        public static string Section_ExtendedAcquireConditions
        {
            get { return "[Extended Acquire Conditions]"; }
        }

        public static string Section_MultiLevelGain
        {
            get { return "[Multi Level Gain]"; }
        }

        public static string Section_Description
        {
            get { return "[Description]"; }
        }

        public static string Section_DescriptionEnd
        {
            get { return "[Description End]"; }
        }

        /* key */

        public static string Key_FileVersion
        {
            get { return "File Version"; }
        }

        public static string Key_ColorExtend
        {
            get { return "Color Extend"; }
        }

        public static string Key_ColorExtendPath
        {
            get { return "Color Extend Path"; }
        }

        public static string Key_XYConvertValue
        {
            get { return "XY Convert Value"; }
        }

        public static string Key_ZConvertValue
        {
            get { return "Z Convert Value"; }
        }

        public static string Key_Magnification
        {
            get { return "Magnification"; }
        }

        /// <summary>
        /// DigitalZoom の値を取得可能
        /// </summary>
        public static string Key_ZoomSize
        {
            get { return "Zoom Size"; }
        }

        public static string Key_MultiLevelGain
        {
            get { return "Multi Level Gain"; }
        }

        public static string Key_PMTVoltageCh1
        {
            get { return "PMT Voltage Ch1"; }
        }

        public static string Key_PMTVoltageCh1_E
        {
            get { return "PMT Voltage Ch1_E"; }
        }

        /// <summary>
        /// Confcal の値を取得可能
        /// </summary>
        public static string Key_Confcal
        {
            get { return "Confcal"; }
        }

        public static string Key_ScanMode
        {
            get { return "Scan Mode"; }
        }

        /// <summary>
        /// Height モデルデータ存在を取得可能
        /// </summary>
        public static string Key_RealLowerPos
        {
            get { return "Real Lower Pos"; }
        }

        /// <summary>
        /// TIFF の ImageDescription (INI 形式: [セクション] と キー=値、
        /// [Description] から [Description End] までは自由記述のコメント) を解析する。
        /// </summary>
        public OlsImageDescription(string text)
        {
            descriptionTable = new Hashtable();
            Hashtable section = null;
            System.Text.StringBuilder builder = null;
            // Splitting on '\n' and trimming '\r' accepts both LF and CRLF line ends. The loader
            // passes an empty string when the TIFF has no description.
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.Trim(' ', '\t', '\r', '\0');
                // Inside a description block every line goes to the comment until the end marker,
                // even lines that look like section headers or key=value pairs.
                if (builder != null)
                {
                    if (trimmed == Section_DescriptionEnd)
                    {
                        // TrimEnd drops the newline appended after the last comment line.
                        comment = builder.ToString().TrimEnd();
                        builder = null;
                    }
                    else
                    {
                        // The raw line is kept with its leading indentation; only the carriage
                        // return is removed.
                        builder.AppendLine(line.TrimEnd('\r'));
                    }
                }
                else if (trimmed == Section_Description)
                {
                    builder = new System.Text.StringBuilder();
                }
                else if (trimmed.StartsWith("["))
                {
                    // A repeated section header reopens the existing table, so its keys merge with
                    // the earlier ones.
                    section = (Hashtable)descriptionTable[trimmed];
                    if (section == null)
                    {
                        section = new Hashtable();
                        descriptionTable[trimmed] = section;
                    }
                }
                else if (section != null && trimmed.IndexOf('=') > 0)
                {
                    // Lines before the first section, and lines starting with '=' (an empty key),
                    // never reach this point and are ignored.
                    int index = trimmed.IndexOf('=');
                    // The split is at the first '=', so values may contain '='. "Zoom Size = 2.0"
                    // stores key "Zoom Size" with value "2.0", and a repeated key overwrites the
                    // earlier value.
                    section[trimmed.Substring(0, index).Trim()] = trimmed.Substring(index + 1).Trim();
                }
            }
        }

        /// <summary>
        /// 指定したセクションにキーがあるかどうか
        /// </summary>
        public bool Contains(string section, string key)
        {
            // An unknown section gives false rather than an exception.
            Hashtable table = (Hashtable)descriptionTable[section];
            return table != null && table.ContainsKey(key);
        }

        public string Comment
        {
            get { return comment; }
        }

        public int GetInt(string section, string key)
        {
            // The section must exist; Convert.ToInt32 turns a missing key (null) into 0.
            return Convert.ToInt32(
                ((Hashtable)descriptionTable[section])[key]);
        }

        public double GetDouble(string section, string key)
        {
            // The invariant culture parses "0.125" the same under any locale; a missing key gives
            // 0.
            return Convert.ToDouble(
                ((Hashtable)descriptionTable[section])[key], System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetString(string section, string key)
        {
            // Returns null for a missing key; the section must exist.
            return (string)((Hashtable)descriptionTable[section])[key];
        }

        /// <summary>
        /// ファイナライズを抑止する
        /// </summary>
        public void SuppressFinalization()
        {
            // Asks the GC not to run a finalizer for this instance.
            GC.SuppressFinalize(this);
        }

    }
}
