/*
 * Extension methods that, the first time a helper touches a WinForms control, store a state object
 * in the control's Tag and keep UI behaviour in that object. Tab controls keep their first page
 * list and per-page enable flags, so pages can be hidden and put back in order. Buttons track
 * click, in-progress and cancel flags through a hooked Click handler, and check boxes swap text
 * and color when toggled. Combo boxes record selection changes and can be covered by a read-only
 * text box to look disabled, and text boxes parse their text into numbers or distances. Each
 * getter casts Tag to its own type, so a Tag already holding some other object makes the cast
 * throw.
 */
namespace SelleLin;

public static class X_tagTab {
    /// <summary>
    /// TabA keeps every page in its first order, and TabEnableA is a parallel array of show flags
    /// indexed the same way.
    /// </summary>
    public class TagTab {
        public System.Windows.Forms.TabPage[] TabA { get; set; } = System.Array.Empty<System.Windows.Forms.TabPage>();
        public bool[] TabEnableA { get; set; } = System.Array.Empty<bool>();
    }
    /// <summary>
    /// The first call snapshots only the pages present at that moment, all marked enabled. Pages
    /// added to the control later are not in TabA, so the next X_tabStatus rebuild drops them.
    /// </summary>
    static TagTab X_getTagTab(this System.Windows.Forms.TabControl tc) {
        if (tc.Tag != null)
            return (TagTab)tc.Tag;

        tc.Tag = new TagTab();
        var tag = (TagTab)tc.Tag;
        tag.TabA = new System.Windows.Forms.TabPage[tc.TabCount];
        tag.TabEnableA = new bool[tc.TabCount];
        for (int i = 0; i < tc.TabCount; i++) { tag.TabA[i] = tc.TabPages[i]; tag.TabEnableA[i] = true; }
        return tag;
    }
    /// <summary>
    /// Searches the snapshot rather than the live TabPages, so the index lines up with TabEnableA
    /// and a hidden page can still be found. Name or Text must match exactly, and the first match
    /// wins.
    /// </summary>
    public static int X_findPageIndex(this System.Windows.Forms.TabControl tc, string tabName, bool chgTabs = true) {
        var tag = X_getTagTab(tc);
        int ndx = 0;
        for (; ndx < tag.TabA.Length; ndx++) {
            if (tag.TabA[ndx].Name == tabName || tag.TabA[ndx].Text == tabName)
                break;
        }
        // The loop only reaches the end without breaking when no page matched, which shows a
        // message and returns -1.
        if (ndx == tag.TabA.Length) {
            System.Windows.Forms.MessageBox.Show("tab name not found:" + tabName);
            return -1;
        }
        if (chgTabs)
            tc.SelectedTab = tag.TabA[ndx];
        return ndx;
    }
    /// <summary>
    /// Unlike X_findPageIndex, this compares case-insensitively and only against the page currently
    /// selected. The getter call makes sure the snapshot exists before any page is hidden. With no
    /// pages, SelectedIndex is -1 and this returns false.
    /// </summary>
    public static bool X_tabSelected(this System.Windows.Forms.TabControl tc, string tabName) {
        X_getTagTab(tc);
        var ndx = tc.SelectedIndex;
        if (ndx < 0)
            return false;
        if (tc.TabPages[ndx].Text.ToLower() == tabName.ToLower())
            return true;
        if (tc.TabPages[ndx].Name.ToLower() == tabName.ToLower())
            return true;
        return false;
    }
    /// <summary>
    /// Searches only the live pages, so a page hidden by X_tabStatus is reported as not found. Only
    /// the page's direct child controls have Enabled set.
    /// </summary>
    public static void X_pageControlsEnable(this System.Windows.Forms.TabControl tc, string tabName, bool enable) {
        var ndx = 0;
        for (; ndx < tc.TabCount; ndx++) {
            if (tc.TabPages[ndx].Name == tabName || tc.TabPages[ndx].Text == tabName)
                break;
        }
        if (ndx == tc.TabCount) {
            System.Windows.Forms.MessageBox.Show("tab name not found:" + tabName);
            return;
        }

        foreach (System.Windows.Forms.Control c in tc.TabPages[ndx].Controls)
            c.Enabled = enable;
    }
    /// <summary>
    /// A null enable only queries the flag, but the page is still selected and the tab strip
    /// rebuilt. The rebuild re-adds enabled pages in TabA order, so for pages A, B, C, disabling B
    /// gives A, C and enabling it again gives A, B, C.
    /// </summary>
    public static bool X_tabStatus(this System.Windows.Forms.TabControl tc, string tabName, bool? enable = null) {
        var tag = X_getTagTab(tc);
        // The named page is selected before the rebuild, whether or not it stays visible.
        var ndx = X_findPageIndex(tc, tabName, true);
        if (ndx < 0) return false;

        if (enable != null)
            tag.TabEnableA[ndx] = (bool)enable;

        tc.TabPages.Clear();
        for (int i = 0; i < tag.TabA.Length; i++) {
            if (tag.TabEnableA[i])
                tc.TabPages.Add(tag.TabA[i]);
        }

        return tag.TabEnableA[ndx];
    }
}
public static class X_tagBtn {
    /// <summary>
    /// Clicked is set by the hooked Click handler and consumed by X_Clicked. InProg and Cancel form
    /// the start-or-cancel toggle of X_InProg. ClickBorder and Flash are only read here. TextDef
    /// and BackColorDef hold what X_Reset restores.
    /// </summary>
    public class TagBtn {
        public bool Clicked { get; set; }
        public bool ClickBorder { get; set; }
        public bool InProg { get; set; }
        public bool Cancel { get; set; }
        public bool Flash { get; set; }
        public string TextDef { get; set; } = "";
        public System.Drawing.Color BackColorDef { get; set; } = System.Drawing.Color.Empty;
    }
    /// <summary>
    /// The defaults are whatever the button showed at the first call. The 5-pixel black border only
    /// shows when FlatStyle is Flat, which btn_Click sets when ClickBorder is on, so Standard keeps
    /// the normal look until then. Removing the handler before adding it keeps a single
    /// subscription if Tag was cleared and this runs again.
    /// </summary>
    public static TagBtn X_getTagBtn(this System.Windows.Forms.Button b) {
        if (b.Tag != null)
            return (TagBtn)b.Tag;

        b.Tag = new TagBtn();
        var tag = (TagBtn)b.Tag;
        tag.TextDef = b.Text;
        tag.BackColorDef = b.BackColor;
        tag.Clicked = false;
        b.FlatAppearance.BorderSize = 5;
        b.FlatAppearance.BorderColor = System.Drawing.Color.Black;
        b.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        b.Click -= btn_Click;
        b.Click += btn_Click;
        return tag;
    }
    /// <summary>
    /// The first call marks the work as in progress, colors the button (yellow by default) and
    /// returns false, meaning start the work. Any later call before X_Reset sets Cancel and returns
    /// true, so one button serves as both start and cancel.
    /// </summary>
    public static bool X_InProg(this System.Windows.Forms.Button b, System.Drawing.Color? backColor = null) {
        var tag = X_getTagBtn(b);
        if (tag.InProg) {
            tag.Cancel = true;
            return true;
        }
        tag.InProg = true;
        if (backColor == null) backColor = Util.Colors.Yellow;
        b.BackColor = (System.Drawing.Color)backColor;
        return false;
    }
    public static void X_BackColor(this System.Windows.Forms.Button b, System.Drawing.Color backColor) {
        X_getTagBtn(b);
        b.BackColor = backColor;
    }
    /// <summary>
    /// This is how an in-progress cycle ends: the captured text and color come back and Clicked,
    /// Cancel and InProg are cleared. ClickBorder and Flash are kept.
    /// </summary>
    public static void X_Reset(this System.Windows.Forms.Button b) {
        var tag = X_getTagBtn(b);
        b.Text = tag.TextDef;
        b.BackColor = tag.BackColorDef;
        b.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        tag.Clicked = false;
        tag.Cancel = false;
        tag.InProg = false;
    }
    /// <summary>
    /// Builds from TextDef, so repeated calls replace the suffix instead of stacking it, e.g. "Run"
    /// and "50%" give "Run (50%)".
    /// </summary>
    public static void X_TextPlus(this System.Windows.Forms.Button b, string text) {
        var tag = X_getTagBtn(b);
        b.Text = tag.TextDef + " (" + text + ")";
    }
    /// <summary>
    /// Read-and-clear by default; going back to Standard style also hides the click border.
    /// </summary>
    public static bool X_Canceled(this System.Windows.Forms.Button b, bool reset = true) {
        var tag = X_getTagBtn(b);
        var x = tag.Cancel;
        if (reset) {
            tag.Cancel = false;
            b.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        }
        return x;
    }
    /// <summary>
    /// With the default reset, polling returns true once per click and removes the click border.
    /// </summary>
    public static bool X_Clicked(this System.Windows.Forms.Button b, bool clickReset = true) {
        var tag = X_getTagBtn(b);
        var x = tag.Clicked;
        if (clickReset) {
            tag.Clicked = false;
            b.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        }
        return x;
    }
    /// <summary>
    /// async void lets the 500 ms green flash run without blocking the UI thread. The color saved
    /// before the flash is put back afterwards, replacing any color set during the delay.
    /// </summary>
    private static async void btn_Click(object? sender, EventArgs e) {
        if (sender == null)
            return;
        var but = (System.Windows.Forms.Button)sender;
        var tag = X_getTagBtn(but);
        if (tag.ClickBorder)
            but.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        tag.Clicked = true;
        if (tag.Flash) {
            var bc = but.BackColor;
            but.BackColor = Util.Colors.Green;
            await Task.Delay(500);
            but.BackColor = bc;
        }
    }
    /// <summary>
    /// Skips the assignment when the text already matches.
    /// </summary>
    public static void X_TextFast(this System.Windows.Forms.Control ctrl, string text) {
        if (ctrl.Text == text)
            return;
        ctrl.Text = text;
    }
    /// <summary>
    /// Passes a default width of 8 and the two fixed flags through to Util.dblToFixedLen.
    /// </summary>
    public static string X_toStr(this double d, int len = 8) {
        return Util.dblToFixedLen(d, len, true, false);
    }
}
public static class X_tagChk {
    /// <summary>
    /// On and off texts both start as the box's own text and the colors as red and green, so until
    /// a caller changes them only the color shows the state. ValChanged starts true, so the first
    /// poll reports a change.
    /// </summary>
    public class TagChk {
        public string TextOff { get; set; } = "";
        public System.Drawing.Color ColorOff { get; set; } = System.Drawing.Color.Empty;
        public string TextOn { get; set; } = "";
        public System.Drawing.Color ColorOn { get; set; } = System.Drawing.Color.Empty;
        public bool ValChanged { get; set; } = true;
    }
    /// <summary>
    /// Makes the box look like a toggle button. chk_Click is called directly because CheckedChanged
    /// only fires on a real change, so without it the colors and text would not be applied when the
    /// state stays the same.
    /// </summary>
    public static void X_Reset(this System.Windows.Forms.CheckBox c, bool? chked = null) {
        c.Appearance = System.Windows.Forms.Appearance.Button;
        c.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        X_getTagChk(c);
        if (chked != null) c.Checked = (bool)chked;
        chk_Click(c, EventArgs.Empty);
    }
    /// <summary>
    /// The painting handler is hooked to CheckedChanged, not to Click, so changing Checked in code
    /// repaints too.
    /// </summary>
    public static TagChk X_getTagChk(this System.Windows.Forms.CheckBox c) {
        if (c.Tag != null)
            return (TagChk)c.Tag;

        c.Tag = new TagChk();
        var tag = (TagChk)c.Tag;
        tag.TextOff = c.Text;
        tag.TextOn = c.Text;
        tag.ColorOff = Util.Colors.Red;
        tag.ColorOn = Util.Colors.Green;
        c.CheckedChanged -= chk_Click;
        c.CheckedChanged += chk_Click;
        return tag;
    }
    /// <summary>
    /// Read-and-clear by default, so a change is reported once.
    /// </summary>
    public static bool X_getValChanged(this System.Windows.Forms.CheckBox c, bool clear = true) {
        var tag = X_getTagChk(c);
        if (!tag.ValChanged) return false;
        if (clear) tag.ValChanged = false;
        return true;
    }
    private static void chk_Click(object? sender, EventArgs e) {
        if (sender == null)
            return;
        var chk = (System.Windows.Forms.CheckBox)sender;
        // Paints from the current Checked state and marks a change, so calling it with no real
        // change still sets ValChanged.
        var tag = X_getTagChk(chk);
        if (chk.Checked) {
            chk.BackColor = tag.ColorOn;
            chk.Text = tag.TextOn;
        } else {
            chk.BackColor = tag.ColorOff;
            chk.Text = tag.TextOff;
        }
        tag.ValChanged = true;
    }
}
public static class X_tagCmb {
    /// <summary>
    /// TxtCover starts as an unparented TextBox so X_enabled can dispose it without a null check.
    /// Changed starts true so the first X_Changed reports a change.
    /// </summary>
    public class TagCmb {
        public string TextDef { get; set; } = "";
        public System.Drawing.Color BackColorDef { get; set; } = System.Drawing.Color.Empty;
        public System.Windows.Forms.TextBox TxtCover { get; set; } = new();
        public bool Changed { get; set; } = true;
    }
    /// <summary>
    /// Hooks Click to open the drop-down on any click and SelectedIndexChanged to set Changed.
    /// </summary>
    public static TagCmb X_getTagCmb(this System.Windows.Forms.ComboBox c) {
        if (c.Tag != null)
            return (TagCmb)c.Tag;

        c.Tag = new TagCmb();
        var tag = (TagCmb)c.Tag;
        tag.TextDef = c.Text;
        tag.BackColorDef = c.BackColor;
        c.Click -= cmb_Click;
        c.Click += cmb_Click;
        c.SelectedIndexChanged -= cmb_Change;
        c.SelectedIndexChanged += cmb_Change;
        return tag;
    }
    public static void X_Reset(this System.Windows.Forms.ComboBox c) {
        var tag = X_getTagCmb(c);
        c.Text = tag.TextDef;
        c.BackColor = tag.BackColorDef;
        c.X_enabled(true);
    }
    /// <summary>
    /// Disabling is faked: the combo stays Enabled while a read-only text box with its size,
    /// position, text and color is laid over it in the same parent. The cover keeps the position it
    /// had when it was made.
    /// </summary>
    public static void X_enabled(this System.Windows.Forms.ComboBox c, bool enabled) {
        var tag = X_getTagCmb(c);
        if (!enabled) {
            // Makes a new cover each time; the one before is disposed, so a second call leaves
            // only one cover for enabling to remove.
            tag.TxtCover.Dispose();
            tag.TxtCover = new System.Windows.Forms.TextBox() { Multiline = true,
                Size = new System.Drawing.Size(c.Width, c.Height), Location = new System.Drawing.Point(c.Location.X, c.Location.Y), Text = c.Text,
                ReadOnly = true, BackColor = c.BackColor, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            // A combo with no parent gets no visible cover.
            c.Parent?.Controls.Add(tag.TxtCover);
            tag.TxtCover.BringToFront();
            // Closes an open list so it does not stay shown above the cover.
            c.DroppedDown = false;
            return;
        }
        c.Parent?.Controls.Remove(tag.TxtCover);
        tag.TxtCover.Dispose();
    }
    static void cmb_Click(object? sender, EventArgs e) {
        if (sender == null) return;
        ((System.Windows.Forms.ComboBox)sender).DroppedDown = true;
    }
    static void cmb_Change(object? sender, EventArgs e) {
        if (sender == null) return;
        X_getTagCmb((System.Windows.Forms.ComboBox)sender).Changed = true;
    }
    /// <summary>
    /// A change is reported only while the list is closed, so moving through an open list leaves
    /// Changed set until it closes. For example, a selection made with the list open returns false
    /// here until the list closes.
    /// </summary>
    public static bool X_Changed(this System.Windows.Forms.ComboBox cmb, bool reset = true) {
        var tag = X_getTagCmb(cmb);
        var x = tag.Changed && !cmb.DroppedDown;
        if (x && reset) tag.Changed = false;
        return x;
    }
    /// <summary>
    /// When no item matches, the selection is left as it was and -1 is returned.
    /// </summary>
    public static int X_setIfFound(this System.Windows.Forms.ComboBox cmb, string str) {
        var ndx = cmb.FindStringExact(str);
        if (ndx >= 0)
            cmb.SelectedIndex = ndx;
        return ndx;
    }
    /// <summary>
    /// Unparseable items become NaN, so array positions stay aligned with item indexes.
    /// </summary>
    public static double[] X_ToDblA(this System.Windows.Forms.ComboBox cmb) {
        double[] dbls = new double[cmb.Items.Count];
        for (int i = 0; i < cmb.Items.Count; i++) {
            if (double.TryParse(cmb.Items[i]?.ToString(), out var x))
                dbls[i] = x;
            else
                dbls[i] = double.NaN;
        }
        return dbls;
    }
    /// <summary>
    /// An empty list returns -1 without touching the selection. Otherwise the index comes from
    /// Util.SelectClosestIndex with the given rounding mode.
    /// </summary>
    public static int X_DblToIndex(this System.Windows.Forms.ComboBox cmb, double val, Util.ROUNDING rnd = Util.ROUNDING.exact) {
        if (cmb.Items.Count == 0) return -1;
        cmb.SelectedIndex = Util.SelectClosestIndex(cmb.X_ToDblA(), val, rnd);
        return cmb.SelectedIndex;
    }
    public static double X_ToDouble(this System.Windows.Forms.ComboBox cmb) {
        if (cmb.SelectedIndex < 0) return double.NaN;
        double d;
        if (!double.TryParse(cmb.SelectedItem?.ToString(), out d))
            d = double.NaN;
        return d;
    }
    /// <summary>
    /// Unparseable items become 0, which looks the same as a real 0.
    /// </summary>
    public static int[] X_ToIntA(this System.Windows.Forms.ComboBox cmb) {
        int[] ints = new int[cmb.Items.Count];
        for (int i = 0; i < cmb.Items.Count; i++) {
            if (int.TryParse(cmb.Items[i]?.ToString(), out var y))
                ints[i] = y;
            else
                ints[i] = 0;
        }
        return ints;
    }
    /// <summary>
    /// Items are compared as doubles through X_ToDblA, not X_ToIntA, and val is widened to double.
    /// </summary>
    public static int X_IntToIndex(this System.Windows.Forms.ComboBox cmb, int val, Util.ROUNDING rnd = Util.ROUNDING.exact) {
        if (cmb.Items.Count == 0) return -1;
        cmb.SelectedIndex = Util.SelectClosestIndex(cmb.X_ToDblA(), val, rnd);
        return cmb.SelectedIndex;
    }
    /// <summary>
    /// Both no selection and unparseable text give 0.
    /// </summary>
    public static int X_ToInt(this System.Windows.Forms.ComboBox cmb) {
        if (cmb.SelectedIndex < 0) return 0;
        int i;
        if (!int.TryParse(cmb.SelectedItem?.ToString(), out i))
            i = 0;
        return i;
    }
    /// <summary>
    /// Matches the exact ToString text. When nothing matches, FindStringExact gives -1 and the
    /// selection is cleared, the same as for null.
    /// </summary>
    public static void X_comConnectToCmb(this System.Windows.Forms.ComboBox cmb, clsComConnect cc) {
        if (cc == null) {
            cmb.SelectedIndex = -1;
            return;
        }
        cmb.SelectedIndex = cmb.FindStringExact(cc.ToString());
    }
}
public static class X_tagTxt {
    public class TagTxt {
        /// <summary>
        /// bVal is a free flag that is only stored and returned here.
        /// </summary>
        public bool bVal { get; set; }
        public string TextDef { get; set; } = "";
        public System.Drawing.Color BackColorDef { get; set; } = System.Drawing.Color.Empty;
    }
    /// <summary>
    /// Only the back color captured at first use is restored; the text is left as it is.
    /// </summary>
    public static void X_Reset(this System.Windows.Forms.TextBox c) {
        var tag = X_getTagTxt(c);
        c.BackColor = tag.BackColorDef;
    }
    public static void X_setBval(this System.Windows.Forms.TextBox c, bool b) {
        X_getTagTxt(c).bVal = b;
    }
    public static bool X_getBval(this System.Windows.Forms.TextBox c) {
        return X_getTagTxt(c).bVal;
    }
    static TagTxt X_getTagTxt(this System.Windows.Forms.TextBox c) {
        if (c.Tag != null)
            return (TagTxt)c.Tag;

        c.Tag = new TagTxt();
        var tag = (TagTxt)c.Tag;
        tag.TextDef = c.Text;
        tag.BackColorDef = c.BackColor;
        tag.bVal = false;
        return tag;
    }
    /// <summary>
    /// The warning shows only when Util.strToDbl reports failure and a warning text was given.
    /// reflect rewrites the box, e.g. 3 as "3.0" and 1.23456 as "1.235".
    /// </summary>
    public static double X_toDbl(this System.Windows.Forms.TextBox c, string warning = "", double def = double.NaN
        , double min = double.MinValue, double max = double.MaxValue, bool reflect = false) {
        double d;
        if (!Util.strToDbl(out d, c.Text, def, min, max) && warning != "")
            System.Windows.Forms.MessageBox.Show(warning);
        if (reflect) c.Text = d.ToString("0.0##");
        return d;
    }
    /// <summary>
    /// The unit comes from clsUOM.cmbRead on the combo, with mm passed as its default.
    /// </summary>
    public static clsUOM.DistUOM X_to_dUOM(this System.Windows.Forms.TextBox c, string warning, System.Windows.Forms.ComboBox cmb) {
        var uomDef = clsUOM.cmbRead(cmb, clsUOM.E_UOM.mm);
        return c.X_to_dUOM(warning, uomDef);
    }
    /// <summary>
    /// Blank text returns default with no warning. On a parse failure Scalar is forced to 0 and the
    /// other fields are left as strToUOM set them.
    /// </summary>
    public static clsUOM.DistUOM X_to_dUOM(this System.Windows.Forms.TextBox c, string warning = "", clsUOM.E_UOM uomDef = clsUOM.E_UOM.mI) {
        if (c.Text.Trim() == "") return default;
        clsUOM.DistUOM du;
        if (!Util.strToUOM(out du, c.Text, uomDef)) {
            if (warning != "") System.Windows.Forms.MessageBox.Show(warning);
            du.Scalar = 0;
        }
        return du;
    }
    public static int X_toInt(this System.Windows.Forms.TextBox c, string warning = "", int def = 0
        , int min = int.MinValue, int max = int.MaxValue, bool reflect = false) {
        int i;
        if (!Util.strToInt(out i, c.Text, def, min, max) && warning != "")
            System.Windows.Forms.MessageBox.Show(warning);
        if (reflect) c.Text = i.ToString();
        return i;
    }
    /// <summary>
    /// This overload lets the caller see a failure directly instead of only getting def back.
    /// </summary>
    public static bool X_toInt(this System.Windows.Forms.TextBox c, out int val, string warning = ""
        , int def = 0, int min = int.MinValue, int max = int.MaxValue) {
        var x = Util.strToInt(out val, c.Text, def, min, max);
        if (!x && warning != "")
            System.Windows.Forms.MessageBox.Show(warning);
        return x;
    }
}
public static class X_tagCht {
    /// <summary>
    /// cm is only used when the wrapper is created; later calls ignore it.
    /// </summary>
    public static clsChart X_getTagCht(this System.Windows.Forms.DataVisualization.Charting.Chart c, clsChart.E_ContextMenu cm = clsChart.E_ContextMenu.none) {
        if (c.Tag != null) return (clsChart)c.Tag;
        c.Tag = new clsChart(c, cm);
        return (clsChart)c.Tag;
    }
}
public static class X_tagDGV {
    /// <summary>
    /// Makes the wrapper on first use, and its constructor binds and configures the grid.
    /// </summary>
    public static clsDataGridView X_getTagDGV(this System.Windows.Forms.DataGridView dgv) {
        if (dgv.Tag != null)
            return (clsDataGridView)dgv.Tag;
        dgv.Tag = new clsDataGridView(dgv);
        return (clsDataGridView)dgv.Tag;
    }
}
