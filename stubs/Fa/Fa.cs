// Stand-in for the Persian text shaper `Fa`: joins letters into their presentation forms and reverses for left-to-right display; not the vendor's code.
using System.Collections.Generic;
using System.Text;

namespace System.Collections
{
    public static class Fa
    {
        // Letter -> (isolated form, joins to the next letter). The other forms follow the isolated one:
        // final = +1, and for letters that join both ways initial = +2, medial = +3.
        static readonly Dictionary<char, KeyValuePair<int, bool>> Letters = new Dictionary<char, KeyValuePair<int, bool>>();

        static Fa()
        {
            Add('\u0622', 0xFE81, false); // آ
            Add('\u0623', 0xFE83, false); // أ
            Add('\u0624', 0xFE85, false); // ؤ
            Add('\u0625', 0xFE87, false); // إ
            Add('\u0626', 0xFE89, true);  // ئ
            Add('\u0627', 0xFE8D, false); // ا
            Add('\u0628', 0xFE8F, true);  // ب
            Add('\u0629', 0xFE93, false); // ة
            Add('\u062A', 0xFE95, true);  // ت
            Add('\u062B', 0xFE99, true);  // ث
            Add('\u062C', 0xFE9D, true);  // ج
            Add('\u062D', 0xFEA1, true);  // ح
            Add('\u062E', 0xFEA5, true);  // خ
            Add('\u062F', 0xFEA9, false); // د
            Add('\u0630', 0xFEAB, false); // ذ
            Add('\u0631', 0xFEAD, false); // ر
            Add('\u0632', 0xFEAF, false); // ز
            Add('\u0633', 0xFEB1, true);  // س
            Add('\u0634', 0xFEB5, true);  // ش
            Add('\u0635', 0xFEB9, true);  // ص
            Add('\u0636', 0xFEBD, true);  // ض
            Add('\u0637', 0xFEC1, true);  // ط
            Add('\u0638', 0xFEC5, true);  // ظ
            Add('\u0639', 0xFEC9, true);  // ع
            Add('\u063A', 0xFECD, true);  // غ
            Add('\u0641', 0xFED1, true);  // ف
            Add('\u0642', 0xFED5, true);  // ق
            Add('\u0643', 0xFED9, true);  // ك
            Add('\u0644', 0xFEDD, true);  // ل
            Add('\u0645', 0xFEE1, true);  // م
            Add('\u0646', 0xFEE5, true);  // ن
            Add('\u0647', 0xFEE9, true);  // ه
            Add('\u0648', 0xFEED, false); // و
            Add('\u0649', 0xFEEF, false); // ى
            Add('\u064A', 0xFEF1, true);  // ي
            Add('\u067E', 0xFB56, true);  // پ
            Add('\u0686', 0xFB7A, true);  // چ
            Add('\u0698', 0xFB8A, false); // ژ
            Add('\u06A9', 0xFB8E, true);  // ک
            Add('\u06AF', 0xFB92, true);  // گ
            Add('\u06CC', 0xFBFC, true);  // ی
        }

        static void Add(char letter, int isolated, bool joinsNext)
        {
            Letters[letter] = new KeyValuePair<int, bool>(isolated, joinsNext);
        }

        // Lam followed by an alef becomes one ligature: alef -> isolated ligature (final = +1).
        static int LamAlef(char alef)
        {
            switch (alef)
            {
                case '\u0622': return 0xFEF5;
                case '\u0623': return 0xFEF7;
                case '\u0625': return 0xFEF9;
                case '\u0627': return 0xFEFB;
                default: return 0;
            }
        }

        public static string faConvert(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Reverse(Shape(lines[i]));
            return string.Join("\n", lines);
        }

        static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        // The nearest letter before/after i, skipping vowel marks; '\0' when none.
        static char Neighbour(string s, int i, int step)
        {
            for (int j = i + step; j >= 0 && j < s.Length; j += step)
                if (!IsMark(s[j])) return s[j];
            return '\0';
        }

        static bool JoinsNext(char c)
        {
            KeyValuePair<int, bool> e;
            return c == '\u0640' || (Letters.TryGetValue(c, out e) && e.Value);
        }

        static bool JoinsPrevious(char c)
        {
            return c == '\u0640' || Letters.ContainsKey(c);
        }

        static string Shape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                KeyValuePair<int, bool> e;
                if (!Letters.TryGetValue(c, out e)) { sb.Append(c); continue; }
                bool fromPrevious = JoinsNext(Neighbour(s, i, -1));
                char next = Neighbour(s, i, 1);
                if (c == '\u0644' && LamAlef(next) != 0)
                {
                    sb.Append((char)(LamAlef(next) + (fromPrevious ? 1 : 0)));
                    i = s.IndexOf(next, i + 1);
                    continue;
                }
                bool toNext = e.Value && JoinsPrevious(next);
                int form;
                if (fromPrevious && toNext) form = 3;
                else if (toNext) form = 2;
                else if (fromPrevious) form = 1;
                else form = 0;
                sb.Append((char)(e.Key + form));
            }
            return sb.ToString();
        }

        static bool IsLeftToRight(char c)
        {
            if (char.IsDigit(c)) return true;
            return char.IsLetter(c) && !IsRightToLeft(c);
        }

        static bool IsRightToLeft(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        // Reverses the line for left-to-right display; a run of digits or Latin letters keeps its own order.
        // A line without any Persian/Arabic letter is left as it is.
        static string Reverse(string s)
        {
            bool rightToLeft = false;
            foreach (char c in s) if (IsRightToLeft(c)) rightToLeft = true;
            if (!rightToLeft) return s;
            var sb = new StringBuilder(s.Length);
            int i = s.Length - 1;
            while (i >= 0)
            {
                if (!IsLeftToRight(s[i])) { sb.Append(s[i]); i--; continue; }
                int end = i;
                while (i >= 0 && IsLeftToRight(s[i])) i--;
                sb.Append(s, i + 1, end - i);
            }
            return sb.ToString();
        }
    }
}

// Some scripts name the shaper without `using System.Collections;`.
public static class Fa
{
    public static string faConvert(string text)
    {
        return System.Collections.Fa.faConvert(text);
    }
}
