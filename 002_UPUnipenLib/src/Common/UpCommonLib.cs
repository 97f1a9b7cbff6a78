using System.Collections.Generic;

namespace UPUnipenLib.Common
{
    /// <summary>
    /// Text helpers shared by the keyword readers, and the keyword names that begin a block.
    /// The first argument of SubStringSearch and GetWordsFromString is not read; callers pass null.
    /// </summary>
    public static class UpCommonLib
    {
        /// <summary>
        /// Every name that begins a block; a line whose first word is not here belongs to the block
        /// before it.
        /// </summary>
        public static readonly string[] keyworkNames =
        {
            ".KEYWORD", ".RESERVED", ".COMMENT", ".INCLUDE",
            ".VERSION", ".DATA_SOURCE", ".DATA_ID", ".COORD", ".HIERARCHY",
            ".DATA_CONTACT", ".DATA_INFO", ".SETUP", ".PAD",
            ".DATE", ".STYLE", ".WRITER_ID", ".COUNTRY", ".HAND", ".AGE", ".SEX", ".SKILL", ".WRITER_INFO", ".SEGMENT",
            ".ALPHABET", ".ALPHABET_FREQ",
            ".LEXICON_SOURCE", ".LEXICON_ID", ".LEXICON_CONTACT", ".LEXICON_INFO", ".LEXICON", ".LEXICON_FREQ",
            ".X_POINTS_PER_INCH", ".Y_POINTS_PER_INCH", ".Z_POINTS_PER_INCH",
            ".X_POINTS_PER_MM", ".Y_POINTS_PER_MM", ".Z_POINTS_PER_MM", ".POINTS_PER_GRAM", ".POINTS_PER_SECOND",
            ".X_DIM", ".Y_DIM", ".H_LINE", ".V_LINE",
            ".START_BOX", ".START_SET", ".PEN_DOWN", ".PEN_UP", ".DT"
        };

        public static bool SubStringSearch(object unused, string line, string text)
        {
            return line.Contains(text);
        }

        public static void GetWordsFromString(object unused, string text, out List<string> words)
        {
            words = new List<string>(text.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        public static string ReplaceSubString(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }
    }
}
