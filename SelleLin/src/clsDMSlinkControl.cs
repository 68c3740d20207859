/*
 * Binds WinForms controls, found by name inside a container, to one clsDMS so that its telemetry
 * can be shown and its configuration edited. Init stores the device and the container, links the
 * display and config controls by name key plus suffix, then loads the config controls from the
 * device. After that, update_Controls is meant to be called over and over: it first awaits the
 * telemetry refresh of labels and progress bars, then writes the current control state back into
 * the device's config values. A null device puts every linked control into a cleared state
 * instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace SelleLin
{
    /// <summary>Creates and links controls to clsDMS functions for (T)elemetry display and configuration.Name.  Two clsDMS are shown by changing the suffix</summary>
    public class clsDMSlinkControl
    {
        /// <summary>
        /// Holds the telemetry display controls; it is created eagerly so linking and refreshing
        /// never need a null check on the holder itself.
        /// </summary>
        clsTtolabel TtoLbl { get; set; } = new clsTtolabel();
        public clsConfigControl ConfigCntr { get; set; } = new clsConfigControl();
        /// <summary>
        /// Forwards to Init, so constructing with no arguments stores nothing and links nothing;
        /// Init can be called later once the device and container exist.
        /// </summary>
        public clsDMSlinkControl(clsDMS dms = null, Control container = null, string Xsuffix = "") { Init(dms, container, Xsuffix); }
        /// <summary>* must be called for the world to be right</summary>
        public async Task<bool> update_Controls() { await TtoLbl.Ttocntr(DMS); ConfigCntr.cntrToC(DMS); return true; }
        //=================================
        clsDMS DMS { set; get; }
        /// <summary>
        /// Container that is searched for controls by name; together with DMS it must be set before
        /// any linking happens.
        /// </summary>
        Control Container { set; get; }

        /// <summary>
        /// Non-null arguments overwrite the stored ones and null arguments keep them, so the pieces
        /// can arrive in separate calls: Init(dms) followed by Init(null, form) links on the second
        /// call. Each call that gets past the check finds the controls again and reloads the config
        /// controls.
        /// </summary>
        public void Init(clsDMS dms = null, Control container = null, string Xsuffix = "")
        {
            if (dms != null) DMS = dms;
            if (container != null) Container = container;
            // Linking is deferred until both the device and the container are known.
            if (DMS == null || Container == null) return;

            TtoLbl.linkDisplayControls(Container, Xsuffix);
            // Config controls must be linked before init runs, because init only touches fields
            // that linking has filled.
            ConfigCntr.linkConfigControls(Container, Xsuffix);
            ConfigCntr.init(DMS);
        }
        //======================================
        private class clsTtolabel
        {
            /// <summary>
            /// Each control field stays null when no control with a matching name exists or when
            /// the found control is another type (the as cast). Every use is null-checked, so a
            /// form may leave out any of them.
            /// </summary>
            public Label temp { set; get; }
            public Label vLedI { set; get; }
            public Label vLedV { set; get; }
            public ProgressBar tempPrb { set; get; }
            public Label signal { set; get; }
            public Label snr { set; get; }
            public Label snr100 { set; get; }
            public ProgressBar snr100Prb { set; get; }
            public Label distn { set; get; }
            public Label distnC { set; get; }
            public Label distf { set; get; }
            public Label distfC { set; get; }
            public Label tareN { set; get; }
            public Label tareF { set; get; }
            public Label snrp { set; get; }
            public Label num { set; get; }
            public Label den { set; get; }

            /// <summary>
            /// Second set of controls for the second measurement channel, named like the first with
            /// a "2" in the key.
            /// </summary>
            public Label signal2 { set; get; }
            public Label snr2 { set; get; }
            public Label snr100_2 { set; get; }
            public ProgressBar snr100Prb2 { set; get; }
            public Label distn2 { set; get; }
            public Label distnC2 { set; get; }
            public Label distf2 { set; get; }
            public Label distfC2 { set; get; }
            public Label tareN2 { set; get; }
            public Label tareF2 { set; get; }
            public Label snrp2 { set; get; }
            public Label num2 { set; get; }
            public Label den2 { set; get; }
            /// <summary>
            /// Device-wide readings that have no second-channel variant.
            /// </summary>
            public Label batChg { set; get; }
            public Label rssi { set; get; }
            public Label angleX { set; get; }
            public Label angleY { set; get; }
            public Label gX { set; get; }
            public Label gY { set; get; }
            public Label gZ { set; get; }

            //=============================================
            public void linkDisplayControls(Control container, string Xsuffix = "")
            {
                // Each lookup passes a type prefix ("lbl" or "prb") and a key made of the field
                // key plus Xsuffix; with Xsuffix "B" this label is requested as "lbl" with
                // "_tempB".
                temp = Util.FindCntr(container, "lbl", "_temp" + Xsuffix) as Label;
                // Same key as the temperature label, told apart only by the "prb" prefix.
                tempPrb = Util.FindCntr(container, "prb", "_temp" + Xsuffix) as ProgressBar;
                vLedI = Util.FindCntr(container, "lbl", "_vLedI" + Xsuffix) as Label;
                vLedV = Util.FindCntr(container, "lbl", "_vLedV" + Xsuffix) as Label;
                signal = Util.FindCntr(container, "lbl", "_signal" + Xsuffix) as Label;
                snr = Util.FindCntr(container, "lbl", "_snr" + Xsuffix) as Label;
                snr100 = Util.FindCntr(container, "lbl", "_snr100" + Xsuffix) as Label;
                snr100Prb = Util.FindCntr(container, "prb", "_snr100" + Xsuffix) as ProgressBar;
                distn = Util.FindCntr(container, "lbl", "_distn" + Xsuffix) as Label;
                distnC = Util.FindCntr(container, "lbl", "_distnC" + Xsuffix) as Label;
                distf = Util.FindCntr(container, "lbl", "_distf" + Xsuffix) as Label;
                distfC = Util.FindCntr(container, "lbl", "_distfC" + Xsuffix) as Label;
                tareN = Util.FindCntr(container, "lbl", "_tareN" + Xsuffix) as Label;
                tareF = Util.FindCntr(container, "lbl", "_tareF" + Xsuffix) as Label;
                snrp = Util.FindCntr(container, "lbl", "_snrp" + Xsuffix) as Label;
                num = Util.FindCntr(container, "lbl", "_num" + Xsuffix) as Label;
                den = Util.FindCntr(container, "lbl", "_den" + Xsuffix) as Label;

                signal2 = Util.FindCntr(container, "lbl", "_signal2" + Xsuffix) as Label;
                snr2 = Util.FindCntr(container, "lbl", "_snr2" + Xsuffix) as Label;
                // This key uses the "_snr100_2" form, not "_snr1002", and the matching progress
                // bar below shares it.
                snr100_2 = Util.FindCntr(container, "lbl", "_snr100_2" + Xsuffix) as Label;
                snr100Prb2 = Util.FindCntr(container, "prb", "_snr100_2" + Xsuffix) as ProgressBar;
                distn2 = Util.FindCntr(container, "lbl", "_distn2" + Xsuffix) as Label;
                distnC2 = Util.FindCntr(container, "lbl", "_distnC2" + Xsuffix) as Label;
                distf2 = Util.FindCntr(container, "lbl", "_distf2" + Xsuffix) as Label;
                distfC2 = Util.FindCntr(container, "lbl", "_distfC2" + Xsuffix) as Label;
                tareN2 = Util.FindCntr(container, "lbl", "_tareN2" + Xsuffix) as Label;
                tareF2 = Util.FindCntr(container, "lbl", "_tareF2" + Xsuffix) as Label;
                snrp2 = Util.FindCntr(container, "lbl", "_snrp2" + Xsuffix) as Label;
                num2 = Util.FindCntr(container, "lbl", "_num2" + Xsuffix) as Label;
                den2 = Util.FindCntr(container, "lbl", "_den2" + Xsuffix) as Label;

                batChg = Util.FindCntr(container, "lbl", "_batChg" + Xsuffix) as Label;
                rssi = Util.FindCntr(container, "lbl", "_rssi" + Xsuffix) as Label;
                angleX = Util.FindCntr(container, "lbl", "_angleX" + Xsuffix) as Label;
                angleY = Util.FindCntr(container, "lbl", "_angleY" + Xsuffix) as Label;
                gX = Util.FindCntr(container, "lbl", "_gX" + Xsuffix) as Label;
                gY = Util.FindCntr(container, "lbl", "_gY" + Xsuffix) as Label;
                gZ = Util.FindCntr(container, "lbl", "_gZ" + Xsuffix) as Label;
            }

            /// <summary>
            /// With a null device, a fresh clsDMS is created only so the unit setting can be read,
            /// and a cleared record is displayed. Otherwise the latest entry is peeked from the
            /// qTlast channel reader with the argument 500, and the telemetry record is the tuple's
            /// Item2.
            /// </summary>
            public async Task<bool> Ttocntr(clsDMS dms)
            {
                clsT T = default; if (dms == null) { dms = new clsDMS(); T.Clear(); } else T = (await dms.qTlast.Reader.X_TryPeek(500)).Item2;
                // The unit is read once and used for every distance and tare value below, so all
                // of them are shown in the same unit.
                var uom = dms.C.uom.Val;

                temp?.X_TextFast(T.temp.X_toStr(5));
                // Kept within Minimum..Maximum because ProgressBar.Value throws outside them.
                if (tempPrb != null) tempPrb.Value = Math.Max(tempPrb.Minimum, Math.Min(tempPrb.Maximum, (int)T.temp));

                vLedI?.X_TextFast(T.vLedI.ToString());
                // Scales a 12-bit raw count to volts over a 3.3 full scale: a count of 4095 gives
                // 3.3 V and 2048 gives about 1.65 V.
                if (vLedV != null) { double v = T.vLedI * 3.3f / 4095; vLedV?.X_TextFast(v.X_toStr(5) + " V"); }

                signal?.X_TextFast(T.signal.X_toStr(8));
                snr?.X_TextFast(T.snr.ToString());
                snr100?.X_TextFast(T.snr100.X_toStr(5));
                // The cast truncates and only the upper limit is clamped: with Maximum 100, an
                // snr100 of 87.9 shows 87 and 123.4 shows 100.
                if (snr100Prb != null) snr100Prb.Value = Math.Min(snr100Prb.Maximum, (int)T.snr100);

                distn?.X_TextFast(T.distn.ToStr(uom, 8));
                distnC?.X_TextFast(T.distnC.ToStr(uom, 8));
                distf?.X_TextFast(T.distf.ToStr(uom, 8));
                distfC?.X_TextFast(T.distfC.ToStr(uom, 8));
                tareN?.X_TextFast(T.tareN.ToStr(uom, 8));
                tareF?.X_TextFast(T.tareF.ToStr(uom, 8));

                snrp?.X_TextFast(T.snrp.X_toStr(6));
                num?.X_TextFast(T.num.ToString());
                den?.X_TextFast(T.den.ToString());

                signal2?.X_TextFast(T.signal2.X_toStr(8));
                snr2?.X_TextFast(T.snr2.ToString());
                snr100_2?.X_TextFast(T.snr100_2.X_toStr(5));
                // Same upper clamp as the first channel's bar, applied to the second channel's
                // value.
                if (snr100Prb2 != null) snr100Prb2.Value = Math.Min(snr100Prb2.Maximum, (int)T.snr100_2);

                distn2?.X_TextFast(T.distn2.ToStr(uom, 8));
                distnC2?.X_TextFast(T.distnC2.ToStr(uom, 8));
                distf2?.X_TextFast(T.distf2.ToStr(uom, 8));
                distfC2?.X_TextFast(T.distfC2.ToStr(uom, 8));
                tareN2?.X_TextFast(T.tareN2.ToStr(uom, 8));
                tareF2?.X_TextFast(T.tareF2.ToStr(uom, 8));
                snrp2?.X_TextFast(T.snrp2.X_toStr(6));
                num2?.X_TextFast(T.num2.ToString());
                den2?.X_TextFast(T.den2.ToString());

                batChg?.X_TextFast(T.batChg.ToString());
                rssi?.X_TextFast(T.rssi.ToString());
                // Passes the rssi value and label to Util.RSSItoColor after the text has been set.
                Util.RSSItoColor(T.rssi, rssi);
                angleX?.X_TextFast(T.angleX.X_toStr(4));
                angleY?.X_TextFast(T.angleY.X_toStr(4));
                gX?.X_TextFast(T.gX.X_toStr(8));
                gY?.X_TextFast(T.gY.X_toStr(8));
                gZ?.X_TextFast(T.gZ.X_toStr(8));

                return true;
            }
        }

        /// <summary>Stores clsDMS configuration controls</summary>
        public class clsConfigControl
        {
            /// <summary>
            /// Config controls are linked with direct casts, so a missing control gives null, but a
            /// found control of the wrong type throws InvalidCastException instead of being
            /// ignored.
            /// </summary>
            public ComboBox cmbAvg { set; get; }
            public ComboBox cmbUOM { set; get; }
            public TextBox txtSetTemp { set; get; }
            public TrackBar trbSetTemp { set; get; }
            public ComboBox cmbCals { set; get; }
            public ComboBox cmbCalsDisplay { set; get; }
            public TextBox txtGain { set; get; }
            public TrackBar trbGain { set; get; }
            public Label lblDpeak { set; get; }
            public ComboBox cmbCals2 { set; get; }
            public ComboBox cmbCalsDisplay2 { set; get; }
            public TextBox txtGain2 { set; get; }
            public TrackBar trbGain2 { set; get; }
            public Label lblDpeak2 { set; get; }

            //===========================================
            public void linkConfigControls(Control container, string Xsuffix = "")
            {
                // Same naming scheme as the display controls, with the prefixes "cmb", "txt",
                // "trb" and "lbl".
                cmbAvg = (ComboBox)Util.FindCntr(container, "cmb", "_avg" + Xsuffix);
                cmbUOM = (ComboBox)Util.FindCntr(container, "cmb", "_uom" + Xsuffix);
                txtSetTemp = (TextBox)Util.FindCntr(container, "txt", "_setTemp" + Xsuffix);
                trbSetTemp = (TrackBar)Util.FindCntr(container, "trb", "_setTemp" + Xsuffix);
                cmbCals = (ComboBox)Util.FindCntr(container, "cmb", "_cals" + Xsuffix);
                cmbCalsDisplay = (ComboBox)Util.FindCntr(container, "cmb", "_calsDisplay" + Xsuffix);
                txtGain = (TextBox)Util.FindCntr(container, "txt", "_gain" + Xsuffix);
                trbGain = (TrackBar)Util.FindCntr(container, "trb", "_gain" + Xsuffix);
                lblDpeak = (Label)Util.FindCntr(container, "lbl", "_Dpeak" + Xsuffix);
                cmbCals2 = (ComboBox)Util.FindCntr(container, "cmb", "_cals2" + Xsuffix);
                cmbCalsDisplay2 = (ComboBox)Util.FindCntr(container, "cmb", "_calsDisplay2" + Xsuffix);
                txtGain2 = (TextBox)Util.FindCntr(container, "txt", "_gain2" + Xsuffix);
                trbGain2 = (TrackBar)Util.FindCntr(container, "trb", "_gain2" + Xsuffix);
                lblDpeak2 = (Label)Util.FindCntr(container, "lbl", "_Dpeak2" + Xsuffix);
            }

            //=============================================
            /// <summary>Configure the clsDMS config controls</summary>
            public void init(clsDMS dms)
            {
                // Without a device, the key handlers are detached, lists are emptied, texts are
                // blanked and track bars go to 0; the unit combo is still refilled with mm as its
                // argument.
                if (dms == null)
                {
                    if (txtGain != null) txtGain.KeyDown -= Util.TextBox_KeyDown;
                    if (txtSetTemp != null) txtSetTemp.KeyDown -= Util.TextBox_KeyDown;
                    cmbCals?.Items.Clear(); cmbCalsDisplay?.Items.Clear();
                    cmbAvg?.Items.Clear();
                    if (txtGain != null) txtGain.Text = "";
                    if (trbGain != null) trbGain.Value = 0;
                    if (lblDpeak != null) lblDpeak.Text = "";
                    if (txtGain2 != null) txtGain2.Text = "";
                    if (trbGain2 != null) trbGain2.Value = 0;
                    if (lblDpeak2 != null) lblDpeak2.Text = "";
                    if (cmbUOM != null) clsUOM.cmbLoad(cmbUOM, clsUOM.E_UOM.mm);
                    if (txtSetTemp != null) txtSetTemp.Text = "";
                    if (trbSetTemp != null) trbSetTemp.Value = 0;
                    return;
                }

                // Removing the handler before adding it keeps exactly one subscription when init
                // runs more than once. The exact type check passes only plain TextBox instances,
                // not derived types.
                if (txtGain != null && txtGain.GetType() == typeof(TextBox)) { txtGain.KeyDown -= Util.TextBox_KeyDown; txtGain.KeyDown += Util.TextBox_KeyDown; }
                if (txtGain2 != null && txtGain2.GetType() == typeof(TextBox)) { txtGain2.KeyDown -= Util.TextBox_KeyDown; txtGain2.KeyDown += Util.TextBox_KeyDown; }
                if (txtSetTemp != null && txtSetTemp.GetType() == typeof(TextBox)) { txtSetTemp.KeyDown -= Util.TextBox_KeyDown; txtSetTemp.KeyDown += Util.TextBox_KeyDown; }
                cmbCals?.X_getTagCmb(); cmbCalsDisplay?.X_getTagCmb(); cmbCals2?.X_getTagCmb(); cmbCalsDisplay2?.X_getTagCmb(); cmbAvg?.X_getTagCmb();

                // The second argument picks the channel, 1 or 2; the selector combo and the
                // display combo of each channel are filled from the same call.
                dms.CalTablesToComboBox(cmbCals, 1);
                dms.CalTablesToComboBox(cmbCalsDisplay, 1);
                dms.CalTablesToComboBox(cmbCals2, 2);
                dms.CalTablesToComboBox(cmbCalsDisplay2, 2);
                // The averaging choices come from the device config, which makes the selected item
                // a clsConfig.clsCmbAvg that cntrToC reads back.
                dms.C.cmbAvgLoad(cmbAvg);

                // The gain appears both as text and as a track bar position, and both are loaded
                // from the same config value.
                if (txtGain != null) txtGain.Text = dms.C.gain.Val.ToString();
                if (trbGain != null) trbGain.Value = dms.C.gain.Val;
                if (lblDpeak != null) lblDpeak.Text = dms.C.Dpeak.Val.X_toStr(8);
                if (txtGain2 != null) txtGain2.Text = dms.C.gain2.Val.ToString();
                if (trbGain2 != null) trbGain2.Value = dms.C.gain2.Val;
                if (lblDpeak2 != null) lblDpeak2.Text = dms.C.Dpeak2.Val.X_toStr(8);
                // The list is refilled first, so selecting the device's current unit finds a
                // matching item.
                if (cmbUOM != null) { clsUOM.cmbLoad(cmbUOM, clsUOM.E_UOM.mm); cmbUOM.SelectedItem = dms.C.uom.Val; }
                if (txtSetTemp != null) txtSetTemp.Text = dms.C.setTemp.Val.ToString();
                if (trbSetTemp != null) trbSetTemp.Value = dms.C.setTemp.Val;
            }

            /// <summary>
            /// Writes control state into the device config through ValW on each call; a null device
            /// clears the controls instead. Each combo is skipped while its list is dropped down,
            /// so a choice the user is still browsing is not written.
            /// </summary>
            public void cntrToC(clsDMS dms)
            {
                if (dms == null)
                {
                    cmbAvg?.Items.Clear(); cmbCals?.Items.Clear();
                    txtGain?.Clear(); if (lblDpeak != null) lblDpeak.Text = ""; if (trbGain != null) trbGain.Value = 0;
                    cmbCals2?.Items.Clear();
                    txtGain2?.Clear(); if (lblDpeak2 != null) lblDpeak2.Text = ""; if (trbGain2 != null) trbGain2.Value = 0;
                    txtSetTemp?.Clear(); if (trbSetTemp != null) trbSetTemp.Value = 0;
                    return;
                }

                // Requires a real selection; the selected item is cast to clsCmbAvg and only its
                // avg value is written.
                if (cmbAvg != null && !cmbAvg.DroppedDown && cmbAvg.SelectedIndex >= 0 && cmbAvg.SelectedItem != null) dms.C.avg.ValW = ((clsConfig.clsCmbAvg)cmbAvg.SelectedItem).avg;
                if (cmbCals != null && !cmbCals.DroppedDown && cmbCals.SelectedItem != null)
                {
                    clsCalTable calTable = (clsCalTable)cmbCals.SelectedItem;
                    // The config stores the table's Slot, not the table object, as the channel 1
                    // calibration choice.
                    if (calTable != null) dms.C.calTable.ValW = calTable.Slot;
                }
                if (cmbCals2 != null && !cmbCals2.DroppedDown && cmbCals2.SelectedItem != null)
                {
                    clsCalTable calTable = (clsCalTable)cmbCals2.SelectedItem;
                    // Same as channel 1, written to the second calibration setting.
                    if (calTable != null) dms.C.calTable2.ValW = calTable.Slot;
                }

                // The gain text box is passed to X_DisplayLoop_toInt first, and the track bar then
                // writes its position to the same gain value, so when both exist the track bar's
                // write comes last.
                if (txtGain != null) txtGain.X_DisplayLoop_toInt(dms.C.gain);
                if (trbGain != null) dms.C.gain.ValW = trbGain.Value;
                if (txtGain2 != null) txtGain2.X_DisplayLoop_toInt(dms.C.gain2);
                if (trbGain2 != null) dms.C.gain2.ValW = trbGain2.Value;
                // The selected item is cast straight to E_UOM, which holds because cmbLoad filled
                // this combo.
                if (cmbUOM != null && !cmbUOM.DroppedDown && cmbUOM.SelectedItem != null) dms.C.uom.ValW = (clsUOM.E_UOM)cmbUOM.SelectedItem;

                // Same text-then-track-bar order as gain, applied to the set temperature.
                if (txtSetTemp != null) txtSetTemp.X_DisplayLoop_toInt(dms.C.setTemp);
                if (trbSetTemp != null) dms.C.setTemp.ValW = trbSetTemp.Value;
            }
        }

    }
}
