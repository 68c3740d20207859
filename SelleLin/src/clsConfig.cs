/*
 * Holds a device's configuration as typed value objects exposed as public properties of clsConfig,
 * each keeping a read value from the device and a pending write value. listToConfig fills read
 * values from a key/value reply list, and UI code changes write values. configWrPending and
 * strBldSetCmd then find the values that are available and unsynched and pack them into one or
 * more setConfig or setFactoryConfig command lines. Reflection over the public properties, cached
 * in ConfigProps on first use, links property names to the keys used in commands and replies.
 * Setting a read value also resets the write value, so a later read-back marks the value synched
 * again.
 */
using static SelleLin.clsUOM;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace SelleLin
{
    //clsConfig can call Util and clsT, however they cannot call clsConfig.
    //
    public class clsConfig
    {
        /// <summary>
        /// Cached (name, value) pairs, filled lazily by configWrPending or strBldSetCmd; it keeps
        /// the objects present at the first call, so a property later assigned a new object is not
        /// seen through this cache.
        /// </summary>
        private (string, clsConfigVal)[] ConfigProps; //array of clsConfigVal names and values. Set by allProperties()
        //
        public clsConfig()
        {
        }
        /// <summary>
        /// Looks a key up as a property of this object through Util.strToProperty; returns null
        /// both when no such property is found and when it holds something other than a
        /// clsConfigVal, which listToConfig then reports as a missing key.
        /// </summary>
        public clsConfigVal? findConfig(string name)
        {
            object? obj = Util.strToProperty(this, name);
            if (obj == null) return null;
            return obj as clsConfigVal;
        }
        /// <summary>
        /// Collects every public property whose value is a clsConfigVal, paired with the property
        /// name; that name is the key written in set commands and matched in replies, so renaming a
        /// property changes the key used with the device.
        /// </summary>
        public (string, clsConfigVal)[] allProperties()
        {
            List<(string, clsConfigVal)> props = new List<(string, clsConfigVal)>();
            PropertyInfo[] propInfo = GetType().GetProperties();
            for (int i = 0; i < propInfo.Length; i++)
            {

                clsConfigVal cv = propInfo[i].GetValue(this) as clsConfigVal;
                if (cv != null) props.Add((propInfo[i].Name, cv));
            }
            return props.ToArray();
        }
        /// <summary>
        /// True as soon as one available value of the requested kind (factory or not) has differing
        /// read and write values or has ForceSet; it uses the same filter as strBldSetCmd, so true
        /// here means that method emits at least one key.
        /// </summary>
        public bool configWrPending(bool factory = false)
        {
            if (ConfigProps == null) ConfigProps = allProperties();
            foreach ((string, clsConfigVal) cp in ConfigProps)
            {
                clsConfigVal cv = cp.Item2;
                if ((cv.Avail) && (cv.Factory == factory) && (cv.Synched() == false))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds command lines from pending values, each line starting with the command word
        /// followed by ' name value' pieces that use the write value. A piece that would push the
        /// line past maxLine closes the current line and starts a new one. Example with maxLine 30:
        /// 'setConfig' (9) plus ' avg 5' (6) gives 15, ' gain 80' (8) gives 23, and ' bps 19200'
        /// (10) would give 33, so 'setConfig avg 5 gain 80' is stored and ' bps 19200' starts the
        /// next line. With nothing pending it still returns one line holding only the command word.
        /// </summary>
        public List<string> strBldSetCmd(int maxLine = 255, bool factory = false)
        {
            if (ConfigProps == null) ConfigProps = allProperties();
            StringBuilder sb = new StringBuilder();
            List<string> cmds = new List<string>();
            if (factory)
                sb.Append("setFactoryConfig");
            else
                sb.Append("setConfig");

            string? str;
            foreach ((string, clsConfigVal) cp in ConfigProps)
            {
                clsConfigVal cv = cp.Item2;
                // Building commands changes no state; values stay unsynched until the device's
                // reply is read back through listToConfig.
                if ((cv.Avail) && (cv.Synched() == false) && (cv.Factory == factory))
                {
                    str = " " + cp.Item1 + " " + cv.getValstr(true);
                    if ((sb.Length + str.Length) > maxLine)
                    {
                        cmds.Add(sb.ToString());
                        sb.Clear();
                        if (factory)
                            sb.Append("setFactoryConfig");
                        else
                            sb.Append("setConfig");
                    }
                    // A single piece longer than maxLine is still appended whole, so one line can
                    // exceed the limit.
                    sb.Append(str);
                }
            }
            cmds.Add(sb.ToString());
            return cmds;
        }
        /// <summary>
        /// Loads a key/value reply into the read values. Returns 2 or 3 when the count cannot form
        /// whole pairs (with skip0 the first entry is a header, so an odd count is needed; without
        /// it, an even count), and 0 otherwise. Unknown keys show a message box but do not stop the
        /// loop.
        /// </summary>
        public int listToConfig(List<string> lstKV, bool skip0 = true)
        {
            int i;
            if (skip0)
            {
                //first line returns "Config"
                i = 1;
                if ((lstKV.Count % 2) == 0) return 2;
            }
            else
            {
                i = 0;
                if ((lstKV.Count % 2) != 0) return 3;
            }
            string key, val;
            clsConfigVal cv;
            while (i < lstKV.Count)
            {
                key = lstKV[i++];
                val = lstKV[i++];
                // batChg and rssi are reading fields kept by clsT, not config properties, so they
                // are skipped instead of being reported as missing.
                if (key == "batChg") continue;
                if (key == "rssi") continue;
                cv = this.findConfig(key);
                if (cv == null)
                {
                    MessageBox.Show("listToConfig error, missing key:" + key);
                }
                else
                {
                    // Writing the read value also copies it into the write value, so the entry
                    // reports synched unless ForceSet is on; Avail marks that the device reported
                    // this key, which is what lets it be written later.
                    cv.setValstr(val, false);
                    cv.Avail = true;
                }
            }
            return 0;
        }
        /// <summary>
        /// Combo box item pairing an averaging exponent with its resulting sample rate; the combo
        /// shows the text from ToString.
        /// </summary>
        public class clsCmbAvg
        {
            public int avg;
            public double ss;

            public override string ToString()
            {
                return Util.dblToFixedLen(ss, 4) + " s/s";
            }
        }
        /// <summary>
        /// Fills the combo with exponents 1 to avgMax.Val, each rate being 1/(sampleClkPer × 2^i).
        /// With the default period of 96e-6 s, i = 1 gives about 5208 s/s and i = 12 gives
        /// 1/0.393216 ≈ 2.54 s/s. If avgMax.Val is below 1 the combo stays empty. The selection
        /// then follows the pending avg value.
        /// </summary>
        public void cmbAvgLoad(ComboBox cmb)
        {
            if (cmb == null) return;
            cmb.Items.Clear();
            for (int i = 1; i <= avgMax.Val; i++)
            {
                clsCmbAvg ca = new clsCmbAvg();
                ca.avg = i;
                double pwr = Math.Pow(2.0, i);
                ca.ss = 1.0 / (sampleClkPer.Val * pwr);
                cmb.Items.Add(ca);
            }
            cmbAvgSet(cmb);
        }
        /// <summary>
        /// Selects the item whose exponent equals _avg, or avg.ValW when _avg is negative; with no
        /// match the selection is cleared with index -1.
        /// </summary>
        public void cmbAvgSet(ComboBox cmb, int _avg = -1)
        {
            if (_avg < 0) _avg = avg.ValW;
            foreach (clsCmbAvg ca in cmb.Items)
            {
                if (ca.avg == _avg)
                {
                    cmb.SelectedItem = ca;
                    return;
                }
            }
            cmb.SelectedIndex = -1;
        }

        /// <summary>
        /// SSID and SSIDpw are factory values, so they travel only in setFactoryConfig commands;
        /// after cleaning they need 8 to 32 characters or fall back to their default.
        /// </summary>
        public clsConfigValstr SSID { get; set; } = new clsConfigValstr("SSID", 8, 32, false, true);
        public clsConfigValstr SSIDpw { get; set; } = new clsConfigValstr("SSIDpw", 8, 32, false, true);
        public clsConfigValint avg { get; set; } = new clsConfigValint(12, 0, 12);
        public clsConfigValint avgDef { get; set; } = new clsConfigValint(12, 0, 12);
        /// <summary>
        /// A single true picks the (ro, f) constructor, giving a read-only value with default 0 and
        /// range 0 to int.MaxValue; the other entries built from one true work the same way.
        /// </summary>
        public clsConfigValint avgMax { get; set; } = new clsConfigValint(true);
        public clsConfigValint calTable { get; set; } = new clsConfigValint(1, 1, 24);
        public clsConfigValint calTable2 { get; set; } = new clsConfigValint(1, 1, 24);
        public clsConfigValint calTableMax { get; set; } = new clsConfigValint(true);
        public clsConfigValstr calTableAvail { get; set; } = new clsConfigValstr("", 0, 100, true);
        public clsConfigValint cmdLenMax { get; set; } = new clsConfigValint(true);
        public clsConfigValdbl fwVer { get; set; } = new clsConfigValdbl(true);
        public clsConfigValint idNum { get; set; } = new clsConfigValint(1, 0, int.MaxValue);
        public clsConfigValint gain { get; set; } = new clsConfigValint(100, 0, 100);
        public clsConfigValint gain2 { get; set; } = new clsConfigValint(100, 0, 100);
        public clsConfigValint serial { get; set; } = new clsConfigValint(true);
        public clsConfigValstr HWstr { get; set; } = new clsConfigValstr("", 0, 24, true);
        public clsConfigValstr HWcode { get; set; } = new clsConfigValstr("", 0, 20, true);
        public clsConfigValdbl Dpeak { get; set; } = new clsConfigValdbl(1, 0, 100);
        public clsConfigValdbl Dpeak2 { get; set; } = new clsConfigValdbl(1, 0, 100);
        public clsConfigValdbl tareN { get; set; } = new clsConfigValdbl();
        public clsConfigValdbl tareF { get; set; } = new clsConfigValdbl();
        public clsConfigValdbl tareN2 { get; set; } = new clsConfigValdbl();
        public clsConfigValdbl tareF2 { get; set; } = new clsConfigValdbl();
        public clsConfigValUOM uom { get; set; } = new clsConfigValUOM(E_UOM.mm);
        public clsConfigValint setTemp { get; set; } = new clsConfigValint(32, 0, 50);
        public clsConfigValint TformatDef { get; set; } = new clsConfigValint(255, 1, 255);
        public clsConfigValint Tformat { get; set; } = new clsConfigValint(255, 1, 255);
        public clsConfigValstr sign { get; set; } = new clsConfigValstr("", 0, 24);
        public clsConfigValstr bpsRange { get; set; } = new clsConfigValstr("", 0, 100);
        public clsConfigValint bps { get; set; } = new clsConfigValint(19200, 9600, int.MaxValue);
        public clsConfigValint snrMax { get; set; } = new clsConfigValint(true);
        public clsConfigValint analog1 { get; set; } = new clsConfigValint(0, 0, 100);
        public clsConfigValint analog2 { get; set; } = new clsConfigValint(0, 0, 100);
        /// <summary>
        /// Arguments are default 96e-6, minimum 0, maximum 1 and read only; cmbAvgLoad divides by
        /// this value.
        /// </summary>
        public clsConfigValdbl sampleClkPer { get; set; } = new clsConfigValdbl(96e-6, 0,1, true);
        public clsConfigValstr RCDcode { get; set; } = new clsConfigValstr("",0,9, true);
        public clsConfigValint sleepCycle { get; set; } = new clsConfigValint(true);
        public clsConfigValdbl batVcal { get; set; } = new clsConfigValdbl(true);
        /// <summary>
        /// Default false, read only.
        /// </summary>
        public clsConfigValbool RCflag { get; set; } = new clsConfigValbool(false, true);
        /// <summary>
        /// The single false picks the (ro, f) constructor, so this value is writable with range 0
        /// to int.MaxValue.
        /// </summary>
        public clsConfigValint opticPwr { get; set; } = new clsConfigValint(false);
        public clsConfigValint uiCode { get; set; } = new clsConfigValint(false);
        //Telnet
        public clsConfigValstr IP { get; set; } = new clsConfigValstr("0.0.0.0",0,20,true, true);
        public clsConfigValstr IPmask { get; set; } = new clsConfigValstr("0.0.0.0",0,20,true, true);
        public clsConfigValstr cs { get; set; } = new clsConfigValstr("",0, 4,true);
    }
    /// <summary>
    /// Common base for one configuration entry: flags shared by all kinds, plus the string
    /// conversions clsConfig uses for reply parsing (setValstr) and command building (getValstr).
    /// </summary>
    public abstract class clsConfigVal
    {
        /// <summary>
        /// Chooses which command family carries this value; configWrPending and strBldSetCmd filter
        /// on it.
        /// </summary>
        public bool Factory { get; private set; }   //a factory cmd
        public bool RO { get; private set; }        //read only
        public bool Initialized { get; set; }
        /// <summary>
        /// Set by listToConfig once the device reports the key; only available values are
        /// considered for writing.
        /// </summary>
        public bool Avail { get; set; }
        /// <summary>
        /// While true, Synched reports false in every subclass, so the value is sent even if
        /// unchanged; nothing in these classes clears it.
        /// </summary>
        public bool ForceSet { get; set; }
        public Control Cntr { get; set; }
        //
        public clsConfigVal(bool rO = false, bool factory = false, Control cntr = null)
        {
            Factory = factory;
            RO = rO;
            ForceSet = false;
            Cntr = cntr;
            Initialized = false;
        }
        public abstract string getValstr(bool Wr = false);
        public abstract bool setValstr(string str, bool Wr = false);
        public abstract bool Synched();
    }
    /// <summary>
    /// Integer entry holding a read value and a write value, each passed through Util.Coerce with
    /// Min and Max when set.
    /// </summary>
    public class clsConfigValint : clsConfigVal
    {
        private int val; //The read val
        private int valW; //Last wrote val
        public clsConfigValint(bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = 0;
            Min = 0;
            Max = int.MaxValue;
        }
        /// <summary>
        /// ValDef is used only when a string fails to parse; the backing fields themselves start at
        /// 0.
        /// </summary>
        public clsConfigValint(int valdef, int min = 0, int max = 100, bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = valdef;
            Min = min;
            Max = max;
        }
        public override string getValstr(bool Wr = false)
        {
            if (Wr) return ValW.ToString();
            else return Val.ToString();
        }
        /// <summary>
        /// Parses into the read or the write value according to Wr; on a parse failure the default
        /// is stored instead and false is returned, e.g. 'abc' for avg stores 12.
        /// </summary>
        public override bool setValstr(string str, bool Wr = false)
        {
            int newVal;
            bool ok = int.TryParse(str, out newVal);
            if (!ok)
            {
                if (Wr) ValW = ValDef;
                else Val = ValDef;
                return false;
            }
            if (Wr) ValW = newVal; //also sets limits, removes chars
            else Val = newVal; //also sets limits, removes chars
            return true;
        }
        public override bool Synched()
        {
            // As with every kind, ForceSet is left set; it stays unsynched until ForceSet is
            // cleared elsewhere.
            return ((Val == ValW) && (ForceSet == false));
        }
        //
        public int Val
        {
            get { return val; }
            // Private, so only setValstr sets it; copying into valW means a read from the device
            // discards any pending edit.
            private set
            {
                val = Util.Coerce(value, Min, Max);
                valW = val;
                Initialized = true;
            }
        }
        /// <summary>
        /// Edit point for UI code; leaving val alone lets Val and ValW differ, which Synched
        /// detects, e.g. Val 12 with ValW 8 makes strBldSetCmd emit ' avg 8'.
        /// </summary>
        public int ValW
        {
            get { return valW; }
            set
            { //Setting the write val does not set result valRd
                valW = Util.Coerce(value, Min, Max);
                Initialized = true;
            }
        }
        public int Min { get; set; } = 0;
        public int Max { get; set; } = 0;
        public int ValDef { get; set; }
        public override string ToString()
        {
            //Calling ToString() crashes. use val.ToString()
            return val.ToString();
        }
    }

    /// <summary>
    /// Double counterpart of clsConfigValint, with the same read/write, limit and default rules.
    /// </summary>
    public class clsConfigValdbl : clsConfigVal
    {
        private double val; //The read val
        private double valW; //Last wrote val
        public clsConfigValdbl(bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = 0;
            Min = 0;
            Max = double.MaxValue;
        }
        public clsConfigValdbl(double valdef, double min = 0, double max = 100, bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = valdef;
            Min = min;
            Max = max;
        }
        public override string getValstr(bool Wr = false)
        {
            // Scientific format with six decimals, e.g. 9.600000E-005, with a dot whatever the culture.
            if (Wr) return ValW.ToString("E6", CultureInfo.InvariantCulture);
            else return Val.ToString("E6", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Parses with the invariant culture, where AllowThousands also accepts commas as group
        /// separators, so '1,000.5' gives 1000.5; on failure ValDef is stored and false returned.
        /// </summary>
        public override bool setValstr(string str, bool Wr = false)
        {
            //eg 255686E-06
            double newVal;
            // The device sends a dot as decimal separator whatever the system settings.
            bool ok = double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out newVal);
            if (!ok)
            {
                if (Wr) ValW = ValDef;
                else Val = ValDef;
                return false;
            }
            if (Wr) ValW = newVal; //also sets limits, removes chars
            else Val = newVal; //also sets limits, removes chars
            return true;
        }
        public override bool Synched()
        {
            // The Val setter copies val into valW, so exact equality holds after a read until ValW
            // is edited.
            return ((Val == ValW) && (ForceSet == false));
        }
        //
        public double Val
        {
            get { return val; }
            private set
            {
                val = Util.Coerce(value, Min, Max);
                valW = val;
                Initialized = true;
            }
        }
        public double ValW
        {
            get { return valW; }
            set
            { //Setting the write val does not set result valRd
                valW = Util.Coerce(value, Min, Max);
                Initialized = true;
            }
        }
        public double Min { get; set; } = 0;
        public double Max { get; set; } = 0;
        public double ValDef { get; set; }
        public override string ToString()
        {
            //Calling ToString() crashes. use val.ToString()
            return val.ToString();
        }
    }
    /// <summary>
    /// String entry whose values are cleaned by Util.strCln to at most MaxLen and replaced by
    /// ValDef when shorter than MinLen; unlike the numeric kinds, the constructor also puts the
    /// default into both values.
    /// </summary>
    public class clsConfigValstr : clsConfigVal
    {
        private string val; //The read val
        private string valW; //Last wrote val
        public clsConfigValstr(string valdef, int minlen = 0, int maxlen = 100, bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = valdef;
            val = valdef;
            valW = valdef;
            MinLen = minlen;
            MaxLen = maxlen;
        }
        /// <summary>
        /// Wraps the value in double quotes, which delimit it inside the space-separated set
        /// command.
        /// </summary>
        public override string getValstr(bool Wr = false)
        {
            if (Wr) return "\"" + ValW.ToString() + "\"";
            else return "\"" + Val.ToString() + "\"";
        }
        /// <summary>
        /// Always returns true, since cleaning and the length fallback take the place of a parse
        /// failure.
        /// </summary>
        public override bool setValstr(string str, bool Wr = false)
        {
            if (Wr) ValW = str; //also restricts max len
            else Val = str; //also restricts max len
            return true;
        }
        public override bool Synched()
        {
            // Reports unsynched while ForceSet is set; it is cleared elsewhere, so a pending check
            // does not use it up before the set command is built.
            if (ForceSet)
            {
                return false;
            }
            return (Val == ValW);
        }
        //
        public string Val
        {
            get { return val; }
            private set
            {
                val = Util.strCln(value, MaxLen);
                // Example with MinLen 8: a cleaned result of 5 characters is replaced by ValDef.
                if (val.Length < MinLen)
                {
                    val = ValDef;
                }
                valW = val;
                Initialized = true;
            }
        }
        public string ValW
        {
            get { return valW; }
            set
            { //Setting the write val does not set result valRd
                valW = Util.strCln(value, MaxLen);
                if (valW.Length < MinLen)
                {
                    valW = ValDef;
                }
                Initialized = true;
            }
        }
        public int MinLen { get; set; } = 0;
        public int MaxLen { get; private set; } = 0;
        public string ValDef { get; private set; }
        public override string ToString()
        {
            return Val;
        }
    }
    /// <summary>
    /// Boolean entry; its values have no limits, so the setters store what they get.
    /// </summary>
    public class clsConfigValbool : clsConfigVal
    {
        private bool val; //The read val
        private bool valW; //Last wrote val
        /// <summary>
        /// The first argument is the default, the second read only.
        /// </summary>
        public clsConfigValbool(bool valdef = false, bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = valdef;
        }
        /// <summary>
        /// Uses bool.ToString, so the text is True or False.
        /// </summary>
        public override string getValstr(bool Wr = false)
        {
            if (Wr) return ValW.ToString();
            else return Val.ToString();
        }
        /// <summary>
        /// Stores whatever Util.strToBool puts out, with false passed as its default, and returns
        /// its success flag; the store happens whether or not parsing succeeded.
        /// </summary>
        public override bool setValstr(string str, bool Wr = false)
        {
            bool newVal;
            bool ok = Util.strToBool(out newVal, str, false);
            if (Wr) ValW = newVal;
            else Val = newVal;
            return ok;
        }
        public override bool Synched()
        {
            if (ForceSet)
            {
                return false;
            }
            return (Val == ValW);
        }
        //
        public bool Val
        {
            get { return val; }
            private set
            {
                val = value;
                valW = val;
                Initialized = true;
            }
        }
        public bool ValW
        {
            get { return valW; }
            set
            { //Setting the write val does not set result valRd
                valW = value;
                Initialized = true;
            }
        }
        public bool ValDef { get; private set; }
        public override string ToString()
        {
            return Val.ToString();
        }
    }
    /// <summary>
    /// Unit of measure entry, converted to and from text with UOMenumStr and UOMstrEnum from
    /// clsUOM.
    /// </summary>
    public class clsConfigValUOM : clsConfigVal
    {
        private E_UOM val; //The read val
        private E_UOM valW; //Last wrote val
        public clsConfigValUOM(E_UOM valdef = E_UOM.mm, bool ro = false, bool f = false) : base(ro, f)
        {
            ValDef = valdef;
        }
        public override string getValstr(bool Wr = false)
        {
            if (Wr) return UOMenumStr(ValW);
            else return UOMenumStr(Val);
        }
        /// <summary>
        /// Always returns true; the result is whatever UOMstrEnum maps the text to.
        /// </summary>
        public override bool setValstr(string str, bool Wr = false)
        {
            E_UOM newVal = UOMstrEnum(str);
            if (Wr) ValW = newVal;
            else Val = newVal;
            return true;
        }
        public override bool Synched()
        {
            if (ForceSet)
            {
                return false;
            }
            return (Val == ValW);
        }
        //
        public E_UOM Val
        {
            get { return val; }
            private set
            {
                val = value;
                valW = val;
                Initialized = true;
            }
        }
        public E_UOM ValW
        {
            get { return valW; }
            set
            { //Setting the write val does not set result valRd
                valW = value;
                Initialized = true;
            }
        }
        public E_UOM ValDef { get; private set; }
        public override string ToString()
        {
            return Val.ToString();
        }
    }
}
