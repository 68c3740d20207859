/*
 * Adds extension methods that store per-control state in a WinForms control's Tag and wire events
 * on first use. A label can be made to show a two-second "Reset" button, whose click is kept as a
 * flag the caller reads later. A TrackBar is kept in step with a NumericUpDown, and a ProgressBar
 * echoes its value into a label. The rest are general helpers: reading from channels and queues
 * with timeouts, parsing text with limits, refreshing a TextBox and indexing arrays within bounds.
 * Each X_getTag* call creates its tag once; later calls return that same object and ignore any new
 * arguments.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Forms;
using static SelleLin.Util;

namespace SelleLin
  {
  // lbl.X_
  // -----------------------------------
  // -----------------------------------
  public static class X_tagLbl
    {
    /// <summary>
    /// Puts a "Reset" button in the label's place for 2000 ms. If it is clicked in that time, the
    /// label's BtnClicked flag is set for X_getLblBtnClicked to pick up. The button is then
    /// disposed and the label shown again.
    /// </summary>
    private static async void lbl_Click(object? sender, EventArgs e)
      {
      if (sender == null) { return; }
      Label lbl = (Label)sender;

      TagLbl tag = lbl.X_getTagLbl();
      if (!tag.BtnAvail) { return; }

      Button btn = new Button();
      btn.Text = "Reset";
      btn.Size = lbl.Size;
      btn.FontAutoSize();
      btn.Location = lbl.Location;
      btn.Visible = true;

      // In a TableLayoutPanel the button goes into the label's own cell and the label is hidden.
      // Otherwise the button is added to the same parent at the label's location and brought to
      // the front over it.
      if (lbl.Parent is TableLayoutPanel)
        {
        TableLayoutPanel panel = (TableLayoutPanel)lbl.Parent;
        int row = panel.GetRow(lbl);
        int column = panel.GetColumn(lbl);

        lbl.Hide();
        panel.Controls.Add(btn, column, row);
        }
      else { btn.Parent = lbl.Parent; }

      btn.BringToFront();
      // Clears any earlier click so that only a click during this two-second window counts.
      tag.BtnClicked = false;
      btn.Click += lblBtn_Click;

      await Task.Delay(2000);           // ms

      // The label's tag is fetched again, but since Tag is already set, this returns the same
      // TagLbl.
      if (btn.X_getTagBtn().Clicked) { lbl.X_getTagLbl().BtnClicked = true; }
      btn.Dispose();

      lbl.Show();
      }

    private static void lblBtn_Click(object? sender, EventArgs e)
      {
      if (sender == null) { return; }
      Button btn = (Button)sender;

      btn.X_getTagBtn().Clicked = true;
      btn.BackColor = Colors.Green;
      }

    //......................................

    public static TagLbl X_Reset(this Label c)
      {
      // Restores the text and back color captured when the tag was first created.
      TagLbl tag = c.X_getTagLbl();
      c.BackColor = tag.BackColorDef;
      c.Text = tag.TextDef;
      return tag;
      }

    //......................................

    public static bool X_getLblBtnClicked(this Label c, bool reset = true)
      {
      // Reads and by default clears the flag, so one click is reported once.
      TagLbl tag = c.X_getTagLbl();
      bool rVal = tag.BtnClicked;

      if (reset) { tag.BtnClicked = false; }
      return rVal;
      }

    public class TagLbl
      {
      public string TextDef { get; set; } = "";
      public Color BackColorDef { get; set; } = Color.Empty;
      public bool bVal { get; set; }
      public bool BtnAvail { get; set; }
      public bool BtnClicked { get; set; }
      } // class tagLbl

    /// <summary>
    /// The first call captures the label's current text and color as defaults, so it should run
    /// while the label shows its default state. Tag must be empty or hold a TagLbl, or the cast
    /// throws.
    /// </summary>
    public static TagLbl X_getTagLbl(this Label c)
      {
      if (c.Tag != null) { return (TagLbl)c.Tag; }
      c.Tag = new TagLbl();
      TagLbl tag = (TagLbl)c.Tag;

      tag.TextDef = c.Text;
      tag.BackColorDef = c.BackColor;
      tag.bVal = false;

      // Removing the handler before adding it keeps a single subscription.
      c.Click -= lbl_Click;
      c.Click += lbl_Click;

      return tag;
      }

    }


  // -----------------------------------
  public static class X_tagTrb
    {
    /// <summary>
    /// The first call must pass the NumericUpDown. It copies the trackbar's range and value into it
    /// and links the two both ways: tag.num points to the box and num.Tag to the trackbar. If num
    /// is null, a message is shown and no handlers are attached.
    /// </summary>
    public static TagTrb X_getTagTrb(this TrackBar c, NumericUpDown? num = null)
      {
      if (c.Tag != null) { return (TagTrb)c.Tag; }
      c.Tag = new TagTrb();
      TagTrb tag = (TagTrb)c.Tag;

      if (num == null)
        {
        MessageBox.Show("error: trackbar init without textbox");
        return tag;
        }

      num.Minimum = c.Minimum;
      num.Maximum = c.Maximum;
      num.Value = c.Value;

      tag.num = num;
      num.Tag = c;

      c.ValueChanged -= TrbChanged;
      num.ValueChanged -= NumChanged;

      c.ValueChanged += TrbChanged;
      num.ValueChanged += NumChanged;

      return tag;
      }

    private static void TrbChanged(object? sender, EventArgs e)
      {
      if (sender == null) { return; }
      TrackBar trb = (TrackBar)sender;
      TagTrb? tag = trb.X_getTagTrb(null);
      if (tag == null) { return; }

      // The equality checks here and in NumChanged stop the two ValueChanged handlers from setting
      // each other endlessly.
      if (tag.num.Value == trb.Value) { return; }
      tag.num.Value = trb.Value;
      }

    private static void NumChanged(object? sender, EventArgs e)
      {
      if (sender == null) { return; }
      NumericUpDown num = (NumericUpDown)sender;
      TrackBar? trb = (TrackBar?)num.Tag;

      if (trb == null) { return; }
      if (trb.Value == num.Value) { return; }
      // The decimal-to-int cast truncates toward zero, so 3.7 becomes 3.
      trb.Value = (int)num.Value;
      }

    public class TagTrb
      {
      public NumericUpDown num;
      } // class TagTrb
    }


  // -----------------------------------
  public static class X_tagPrb
    {
    /// <summary>
    /// The label shows Pre + value + Suf; with suffix " %" and value 40 it reads "40 %". Setting a
    /// value outside Minimum..Maximum makes WinForms throw.
    /// </summary>
    public static void X_updateVal(this ProgressBar c, int val)
      {
      var tag = c.X_getTagPrb(null);
      c.Value = val;
      if (tag.lbl != null) { tag.lbl.Text = tag.Pre + c.Value.ToString() + tag.Suf; }
      }

    /// <summary>
    /// Only the first call binds the label, prefix and suffix, and it writes the initial text at
    /// once.
    /// </summary>
    public static TagPrb X_getTagPrb(this ProgressBar c, Label? lbl = null, string pre = "", string suf = "")
      {
      if (c.Tag != null) { return (TagPrb)c.Tag; }
      c.Tag = new TagPrb();
      TagPrb tag = (TagPrb)c.Tag;

      tag.lbl = lbl;
      tag.Pre = pre;
      tag.Suf = suf;
      if (lbl != null) { lbl.Text = pre + c.Value.ToString() + suf; }
      return tag;
      }

    public class TagPrb
      {
      public Label? lbl;
      public string Pre = "";
      public string Suf = "";
      } // class TagPrb
    }

  // -----------------------------------
  // -----------------------------------
  // -----------------------------------
  public static class X_util
    {
    //    returns a tuple, 1st item bool=successfull
    public static async Task<(bool, T)> X_TryRead<T>(this ChannelReader<T> reader, int mSec = 500)
      {
      // The token cancels after mSec, which turns a wait with no item into the timeout branch;
      // using disposes the source.
      using var cts = new CancellationTokenSource(mSec);
      try
        {
        T val = await reader.ReadAsync(cts.Token);
        return (true, val);
        }
      catch (OperationCanceledException)
        {
        // Timeout occurred
        return (false, default);
        }
      catch (ChannelClosedException)
        {
        // Channel was closed or completed before an item became available
        return (false, default);
        }

      }//TryRead


    /// <summary>
    /// Does not consume the item. It checks once, then polls with 1 ms delays until mSec has
    /// passed, then returns (false, default).
    /// </summary>
    public static async Task<(bool, T)> X_TryPeek<T>(this ChannelReader<T> reader, int mSec = 500)
      {
      if (reader.TryPeek(out T val)) { return (true, val); }

      var sw = System.Diagnostics.Stopwatch.StartNew();
      while (sw.ElapsedMilliseconds < mSec)
        {
        if (reader.TryPeek(out val)) { return (true, val); }
        await Task.Delay(1);
        }

      return (false, default);
      }//X_TryPeek


    public static int X_toInt(this string s, string warning = "", int def = 0, int min = int.MinValue, int max = int.MaxValue)
      {
      // The warning is shown only when it is non-empty and strToInt reports failure. val is
      // whatever strToInt wrote, given def, min and max.
      if (!strToInt(out int val, s, def, min, max))
        {
        if (warning != "") { MessageBox.Show(warning); }
        }
      return val;
      }

    public static double X_toDbl(this string s, string warning = "", double def = 0.0, double min = double.MinValue, double max = double.MaxValue)
      {
      if (!strToDbl(out double val, s, def, min, max))
        {
        if (warning != "") { MessageBox.Show(warning); }
        }
      return val;
      }

    //-------------

    public static void X_copyItems(this ComboBox c, ComboBox cmb)
      {
      // Replaces this combo's items with the same item objects from cmb.
      c.Items.Clear();     // alte Items loeschen
      foreach (object obj in cmb.Items)
        { c.Items.Add(obj); }
      }

    //-------------

    public static int X_HexToInt(this byte b)
      {
      // Maps an ASCII hex digit to 0–15, e.g. 'B' gives 11. Any other byte gives 0, the same as
      // '0'.
      if (b >= '0' && b <= '9') { return b - '0'; }
      if (b >= 'a' && b <= 'f') { return b - 'a' + 10; }
      if (b >= 'A' && b <= 'F') { return b - 'A' + 10; }
      return 0;
      } //X_HexToInt

    public static void X_Clear<T>(this ConcurrentQueue<T> queue, int maxSize = 0)
      {
      // Drops the oldest items until at most maxSize remain; 0 empties the queue. It stops early
      // if another consumer empties it first.
      while (queue.Count > maxSize)
        {
        if (!queue.TryDequeue(out T? _)) { break; }
        }
      }

    public static async Task<Packet> X_dqTimed(this ConcurrentQueue<Packet> queue, int timeout = 1000)
      {
      // This value is overwritten by TryDequeue's out parameter; an empty Packet("") is returned
      // on timeout.
      Packet packet = new Packet("");
      if (queue.TryDequeue(out packet)) { return packet; }

      var sw = System.Diagnostics.Stopwatch.StartNew();
      while (sw.ElapsedMilliseconds <= timeout)
        {
        if (queue.TryDequeue(out packet)) { return packet; }
        await Task.Delay(1);
        }

      return new Packet("");
      }

    public static async Task<string> X_dqTimed(this ConcurrentQueue<string> queue, int timeout = 1000)
      {
      // A timeout returns string.Empty, which callers cannot tell apart from an empty line that
      // was dequeued.
      if (queue.TryDequeue(out var line)) { return line; }

      var sw = System.Diagnostics.Stopwatch.StartNew();
      while (sw.ElapsedMilliseconds <= timeout)
        {
        if (queue.TryDequeue(out line)) { return line; }
        await Task.Delay(1);
        }

      return string.Empty;
      }

    public static async Task<string> X_dqTimed(this Channel<string> queue, int timeout = 1000)
      {
      // Uses the channel's reader without waiting; the loop polls about every millisecond until
      // timeout (inclusive) has passed.
      if (queue.Reader.TryRead(out var line)) { return line; }

      var sw = System.Diagnostics.Stopwatch.StartNew();
      while (sw.ElapsedMilliseconds <= timeout)
        {
        if (queue.Reader.TryRead(out line)) { return line; }
        await Task.Delay(1);
        }

      return string.Empty;
      }

    public static bool X_Clear(this Channel<string> queue)
      {
      // empty the channel reader
      while (queue.Reader.TryRead(out _)) ;
      // Drains only what is readable right now and always reports true.
      return true;
      }

    //
    // -----------------------------
    // TextBox Display Loop
    // -----------------------------
    public static bool X_DisplayLoop_toDbl(this TextBox txt, clsConfigValdbl val)
      {
      // Skips the control while the user is typing, so input is not overwritten; false means no
      // update took place.
      if (txt.Focused) { return false; }

      // The current ValW is the fallback and Min/Max the limits; the result is stored back and
      // rewritten as normalized text.
      strToDbl(out double d, txt.Text, val.ValW, val.Min, val.Max);
      val.ValW = d;

      txt.Text = d.ToString();

      return true;
      }

    public static bool X_DisplayLoop_toInt(this TextBox txt, clsConfigValint val)
      {
      if (txt.Focused) { return false; }

      strToInt(out int d, txt.Text, val.ValW, val.Min, val.Max);
      val.ValW = d;

      txt.Text = d.ToString();

      return true;
      }

    //-------------

    public static string X_SafeGet(this List<string> lst, int index, string defaultValue = "")
      {
      // A null list or an index out of range gives defaultValue instead of throwing.
      if (lst == null) { return defaultValue; }
      if (index < 0 || index >= lst.Count) { return defaultValue; }
      return lst[index];
      }//SafeGet

    public static T X_Index<T>(this T[] sourceA, int index, T def)
      {
      if (index < 0 || index >= sourceA.Length) { return def; }
      return sourceA[index];
      }

    public static T[] X_SubArray<T>(this T[] sourceA, int start = 0, int end = -1)
      { return SubArray(sourceA, start, end); }

    public static T[] X_SubArrayL<T>(this T[] sourceA, int start = 0, int len = 1)
      {
      // Turns a length into an inclusive last index, e.g. start 2, len 3 gives end 4.
      int end = start + len - 1;
      return SubArray(sourceA, start, end);
      }

    }

  }//nsp
