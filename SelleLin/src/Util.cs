using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static SelleLin.clsUOM;

namespace SelleLin
{
    /// <summary>
    /// Shared helpers: parsing, device replies, numbers, cal distance tables and controls.
    /// </summary>
    public static class Util
    {
        public enum E_loopState { off, start, run }
        public enum ROUNDING { close, exact }
        public static class Colors
        {
            public static readonly Color Black = Color.Black;
            public static readonly Color Green = Color.LightGreen;
            public static readonly Color Red = Color.Red;
            public static readonly Color Yellow = Color.Yellow;
        }
        public const double rad2deg = 180.0 / Math.PI;

        #region "Parsing"
        /// <summary>
        /// False with def when the text does not parse; false with the value held to min..max when
        /// it is out of range.
        /// </summary>
        public static bool strToDbl(out double val, string str, double def, double min, double max)
        {
            if (!double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            {
                val = def;
                return false;
            }
            if (val < min || val > max)
            {
                val = Coerce(val, min, max);
                return false;
            }
            return true;
        }
        public static bool strToInt(out int val, string str, int def, int min, int max)
        {
            if (!int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
            {
                val = def;
                return false;
            }
            if (val < min || val > max)
            {
                val = Coerce(val, min, max);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads true/false in any case and 1/0; false with def otherwise.
        /// </summary>
        public static bool strToBool(out bool val, string str, bool def)
        {
            switch ((str ?? "").Trim().ToLower())
            {
                case "true": case "1": val = true; return true;
                case "false": case "0": val = false; return true;
                default: val = def; return false;
            }
        }
        /// <summary>
        /// A number with or without a unit, e.g. "12.5", "12.5 mm" or "3mI"; without a unit it is
        /// taken in def.
        /// </summary>
        public static bool strToUOM(out DistUOM val, string str, E_UOM def)
        {
            val = new DistUOM(0, def);
            string s = (str ?? "").Trim();
            int i = s.Length;
            while (i > 0 && char.IsLetter(s[i - 1])) i--;
            string unit = s.Substring(i);
            if (unit != "" && !UOMtryStrEnum(unit, out val.UOM)) return false;
            return strToDbl(out val.Scalar, s.Substring(0, i).Trim(), 0, double.MinValue, double.MaxValue);
        }
        /// <summary>
        /// The value of the public property of that name, or null.
        /// </summary>
        public static object? strToProperty(object obj, string name)
        {
            return obj?.GetType().GetProperty(name)?.GetValue(obj);
        }
        /// <summary>
        /// Drops quotes and control characters, trims, and cuts to maxLen.
        /// </summary>
        public static string strCln(string str, int maxLen)
        {
            if (str == null) return "";
            string s = new string(str.Where(c => c != '"' && !char.IsControl(c)).ToArray()).Trim();
            if (s.Length > maxLen) s = s.Substring(0, maxLen);
            return s;
        }
        #endregion

        #region "Device replies"
        /// <summary>
        /// The tokens of one reply line, split on tabs, spaces, commas and '='; a double-quoted
        /// text is one token without its quotes, "" giving an empty token.
        /// </summary>
        public static List<string> lineSplit(string line)
        {
            List<string> lst = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false, token = false;
            foreach (char c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    token = true;
                }
                else if (!quoted && (c == '\t' || c == ' ' || c == ',' || c == '=' || c == '\r' || c == '\n'))
                {
                    if (token) lst.Add(sb.ToString());
                    sb.Clear();
                    token = false;
                }
                else
                {
                    sb.Append(c);
                    token = true;
                }
            }
            if (token) lst.Add(sb.ToString());
            return lst;
        }
        /// <summary>
        /// The int after key, 0 when the key or a number after it is missing.
        /// </summary>
        public static int keyToValInt(string key, List<string> lst)
        {
            int i = lst.IndexOf(key);
            if (i < 0 || i + 1 >= lst.Count) return 0;
            strToInt(out int val, lst[i + 1], 0, int.MinValue, int.MaxValue);
            return val;
        }
        #endregion

        #region "Numbers"
        public static int Coerce(int val, int min, int max)
        {
            if (val < min) return min;
            if (val > max) return max;
            return val;
        }
        public static double Coerce(double val, double min, double max)
        {
            if (val < min) return min;
            if (val > max) return max;
            return val;
        }
        /// <summary>
        /// True when b lies within percent of a.
        /// </summary>
        public static bool CompApprox(double a, double b, double percent)
        {
            return Math.Abs(a - b) <= Math.Abs(a) * percent / 100.0;
        }
        /// <summary>
        /// The number with as many decimals as fit in len characters, padded on the left to len
        /// when padLeft is set; forceSign puts '+' before positive numbers.
        /// </summary>
        public static string dblToFixedLen(double val, int len, bool padLeft = true, bool forceSign = false)
        {
            string s = val.ToString(CultureInfo.InvariantCulture);
            if (!double.IsNaN(val) && !double.IsInfinity(val))
            {
                string sign = (val < 0) ? "-" : (forceSign ? "+" : "");
                for (int dec = Math.Max(len, 0); dec >= 0; dec--)
                {
                    s = sign + Math.Abs(val).ToString("F" + dec, CultureInfo.InvariantCulture);
                    if (s.Length <= len) break;
                }
            }
            return padLeft ? s.PadLeft(len) : s;
        }
        /// <summary>
        /// exact: the index of an equal value or -1; close: the index of the nearest value.
        /// </summary>
        public static int SelectClosestIndex(double[] arr, double val, ROUNDING rnd)
        {
            int idx = -1;
            double best = double.MaxValue;
            for (int i = 0; i < arr.Length; i++)
            {
                if (rnd == ROUNDING.exact)
                {
                    if (arr[i] == val) return i;
                }
                else if (Math.Abs(arr[i] - val) < best)
                {
                    best = Math.Abs(arr[i] - val);
                    idx = i;
                }
            }
            return idx;
        }
        public static void swap(ref double a, ref double b)
        {
            double t = a;
            a = b;
            b = t;
        }
        /// <summary>
        /// Elements start to end inclusive; end -1 means the last.
        /// </summary>
        public static T[] SubArray<T>(T[] src, int start, int end)
        {
            if (end < 0) end = src.Length - 1;
            if (end < start) return new T[0];
            T[] rtn = new T[end - start + 1];
            Array.Copy(src, start, rtn, 0, rtn.Length);
            return rtn;
        }
        #endregion

        #region "Cal tables"
        /// <summary>
        /// The near part of a cal table: from zero up to near, no zero point.
        /// </summary>
        public static List<DistUOM> calArrayUOM(DistUOM near, int cnt)
        {
            return calArrayUOM(new DistUOM(0, near.UOM), near, cnt, true, false, true);
        }
        /// <summary>
        /// Distances from start to end in the start's unit, each step the 1-2-5 value that gives at
        /// most cnt steps (the nearest one when stepRoundNearest is set). skipStart leaves start
        /// out, includeEnd adds end when the steps miss it. An end not beyond start or a cnt of 0
        /// gives no points.
        /// </summary>
        public static List<DistUOM> calArrayUOM(DistUOM start, DistUOM end, int cnt, bool skipStart, bool stepRoundNearest, bool includeEnd)
        {
            List<DistUOM> lst = new List<DistUOM>();
            double s = start.Scalar, e = end.ToDbl(start.UOM);
            if (cnt <= 0 || e <= s) return lst;
            double step = step125((e - s) / cnt, stepRoundNearest);
            if (!skipStart) lst.Add(new DistUOM(s, start.UOM));
            double d = s;
            for (int i = 1; (d = Math.Round(s + i * step, 9)) <= e; i++)
                lst.Add(new DistUOM(d, start.UOM));
            if (includeEnd && lst.Count > 0 && lst[lst.Count - 1].Scalar < e)
                lst.Add(new DistUOM(e, start.UOM));
            return lst;
        }
        /// <summary>
        /// The 1, 2 or 5 times a power of ten at or above x, or the nearest one.
        /// </summary>
        static double step125(double x, bool nearest)
        {
            double p = Math.Pow(10, Math.Floor(Math.Log10(x)));
            double[] steps = { 1 * p, 2 * p, 5 * p, 10 * p };
            if (nearest) return steps.OrderBy(v => Math.Abs(v - x)).First();
            return steps.First(v => v >= x * (1 - 1e-9));
        }
        #endregion

        #region "Controls"
        /// <summary>
        /// The first control in the container and its children whose name starts with prefix and
        /// ends with suffix, or null.
        /// </summary>
        public static Control? FindCntr(Control container, string prefix, string suffix)
        {
            foreach (Control c in container.Controls)
            {
                if (c.Name.StartsWith(prefix) && c.Name.EndsWith(suffix)) return c;
                Control? found = FindCntr(c, prefix, suffix);
                if (found != null) return found;
            }
            return null;
        }
        /// <summary>
        /// All such controls, ordered by name.
        /// </summary>
        public static List<Control> FindControls(Control container, string prefix, string suffix = "")
        {
            List<Control> lst = new List<Control>();
            addControls(container);
            return lst.OrderBy(c => c.Name, StringComparer.Ordinal).ToList();

            void addControls(Control parent)
            {
                foreach (Control c in parent.Controls)
                {
                    if (c.Name.StartsWith(prefix) && c.Name.EndsWith(suffix)) lst.Add(c);
                    addControls(c);
                }
            }
        }
        /// <summary>
        /// Green down to -60 dBm, yellow down to -75, red below or for no reading (0).
        /// </summary>
        public static void RSSItoColor(int rssi, Control? c)
        {
            if (c == null) return;
            if (rssi == 0 || rssi < -75) c.BackColor = Colors.Red;
            else if (rssi < -60) c.BackColor = Colors.Yellow;
            else c.BackColor = Colors.Green;
        }
        /// <summary>
        /// On Enter the box is left, so the display loop, which skips a focused box, takes the
        /// typed value.
        /// </summary>
        public static void TextBox_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter || sender is not Control c) return;
            e.SuppressKeyPress = true;
            c.Parent?.SelectNextControl(c, true, true, true, true);
        }
        /// <summary>
        /// The largest font size, down to 6 pt, at which the text fits the control.
        /// </summary>
        public static void FontAutoSize(this Control c)
        {
            float size = Math.Max(6f, c.Height * 0.75f);
            Size fit = new Size(c.Width - 4, c.Height - 2);
            while (size > 6f)
            {
                using (Font f = new Font(c.Font.FontFamily, size, c.Font.Style))
                {
                    Size sz = TextRenderer.MeasureText(c.Text, f);
                    if (sz.Width <= fit.Width && sz.Height <= fit.Height) break;
                }
                size -= 0.5f;
            }
            c.Font = new Font(c.Font.FontFamily, size, c.Font.Style);
        }
        #endregion
    }
}
