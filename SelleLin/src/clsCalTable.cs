using static SelleLin.clsUOM;
using System.Data;
using System.Text.Json;

namespace SelleLin
{
	/// <summary>
	/// A complete set of cal points for a specific sweep. There should never be a cal with a zero point at the start of the cal.
	/// </summary>
	public class clsCalTable
	{
		public List<clsCalPnt> Pnts;
		// The cal parameters.
		public string Descr;            // Description
		public int Gain;                // Gain from PMC
		public int Channel = 1;
		public int RCgain, Slot;
		//* Copy for cal table editor form.*
		public DataTable Dt;
		public E_UOM Dt_UOM;            // Units for datatable.
		public int Dt_RCgain;
		public int Dt_Slot;
		public string Dt_Descr;
		public int Dt_Gain;
		public int Dt_Channel = 1;
		public clsCalTable()
		{
			Slot = 0;
			Descr = "empty";
			Gain = 100;
			Pnts = new List<clsCalPnt>();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="cal"></param>
		public clsCalTable(clsCalTable? cal) : this()
		{
			if (cal == null) return;
			Slot = cal.Slot;
			Descr = cal.Descr;
			Gain = cal.Gain;
			// ToList makes a new list. Edits to this table's list do not touch the source table's
			// list, and the points are value copies.
			Pnts = cal.Pnts.ToList();
			Dt_Channel = cal.Dt_Channel;
			Dt_Descr = cal.Dt_Descr;
			Dt_Gain = cal.Dt_Gain;
			Dt_RCgain = cal.Dt_RCgain;
			RCgain = cal.RCgain;
			Channel = cal.Channel;
			Dt_Slot = cal.Dt_Slot;
			Dt_UOM = cal.Dt_UOM;
			// Copy duplicates both the schema and the rows. A null grid stays null.
			Dt = cal.Dt?.Copy();
		}

		/// <summary>
		/// Get max distance in the cal.
		/// </summary>
		/// <returns></returns>
		public DistUOM MaxDist()
		{
			// The last point is taken as the maximum, so this relies on points being kept in
			// ascending distance order.
			if (Pnts.Count == 0) return default(DistUOM);
			else return Pnts[Pnts.Count - 1].Distance;
		}

		/// <summary>
		/// Retreive the peak signal distance from the sweep.
		/// </summary>
		/// <returns>The distance, 0 if error.</returns>
		public DistUOM PeakDist()
		{
			if (Pnts.Count == 0) return default(DistUOM);
			double sig = 0;
			int t = 0;
			for (int i = 0; i < Pnts.Count; i++)
			{
				if (Pnts[i].signal > sig)
				{
					sig = Pnts[i].signal;
					t = i;
				}
			}
			// The compare is strict, so the first of several equal peaks wins. If no signal is
			// above zero, t stays 0 and the first point's distance is returned.
			return Pnts[t].Distance;
		}

		/// <summary>
		/// Add a point to the end of the cal.
		/// </summary>
		/// <param name="calPnt"></param>
		/// <returns></returns>
		public bool AddPnt(clsCalPnt calPnt)
		{
			return AddPnt(calPnt.Distance, calPnt.signal, calPnt.snr);
		}
		/// <summary>
		/// Builds the distance from its scalar and unit, then appends the point the same way as the
		/// overload below.
		/// </summary>
		public bool AddPnt(double scalar, E_UOM uom, double newSignal, int newSnr)
		{
			DistUOM newDist;
			newDist.Scalar = scalar;
			newDist.UOM = uom;
			return AddPnt(newDist, newSignal, newSnr);
		}

		/// <summary>
		/// Add a point to the end of the cal.
		/// </summary>
		/// <param name="newDist"></param>
		/// <param name="newSignal"></param>
		/// <param name="newSnr"></param>
		/// <returns></returns>
		public bool AddPnt(DistUOM newDist, double newSignal, int newSnr)
		{
			// Creates the list again if it was set to null, so appending cannot throw here.
			if (Pnts == null) Pnts = new List<clsCalPnt>();
			clsCalPnt newPnt = default;
			newPnt.Distance = newDist;
			newPnt.signal = newSignal;
			newPnt.snr = newSnr;
			Pnts.Add(newPnt);
			return true;
		}

		/// <summary>
		/// Check the cal points contain valid data as stored in the database.
		/// </summary>
		/// <returns></returns>
		public bool ValidData(bool errDisplay = true, int maxCal = 24)           // Set false to silence error messages.
		{
			// Each check stops at the first failure, so at most one message is shown.
			if (Pnts == null) return false;
			if (Pnts.Count < 3)
			{
				if (errDisplay) MessageBox.Show("Cal point count must be 3 or greater");
				return false;
			}
			// The description must be 1 to 24 characters long.
			if (Descr.Length > 24 || Descr.Length < 1)
			{
				if (errDisplay) MessageBox.Show("Cal description must not be blank or greater than 24 characters");
				return false;
			}
			if (Gain < 1 || Gain > 100)
			{
				if (errDisplay) MessageBox.Show("Cal gain cannot be 0");
				return false;
			}
			// Slots start at 1, so the default Slot of 0 from the constructor always fails here.
			if (Slot < 1 || Slot > maxCal)
			{
				if (errDisplay) MessageBox.Show("Cal slot out of range");
				return false;
			}
			// Only channels 1 and 2 are accepted.
			if (Channel < 1 || Channel > 2)
			{
				if (errDisplay) MessageBox.Show("Cal channel out of range");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the uom to determine unit conversion and changes all unit cells to that uom.
		/// altering the unit will also change the distance the distance associated with it.
		/// </summary>
		/// <param name="uom"></param>
		public void Dt_UOMchange(E_UOM uom)
		{
			if (Dt_UOM == uom) return;
			else if (Dt == null) Dt_UOM = uom;
			else
			{
				double dist;
				for (int i = 0; i < Dt.Rows.Count; i++)
				{
					dist = (double)Dt.Rows[i]["Distance"];
					// Every row is converted from the current Dt_UOM. Dt_UOM is only updated after
					// the loop, so each row is converted exactly once.
					Dt.Rows[i]["Distance"] = UOMconvert(dist, Dt_UOM, uom);
				}
				Dt_UOM = uom;
			}
		}

		/// <summary>
		/// Check the loaded cal points against those in another copy to see if they're the same.
		/// </summary>
		/// <param name="cal"></param>
		/// <returns></returns>
		public bool CalEqual(clsCalTable cal)
		{
			if (cal.Gain != Gain) return false;
			if (cal.Descr != Descr) return false;
			if (cal.Slot != Slot) return false;
			if (cal.Channel != Channel) return false;
			if (cal.RCgain != RCgain) return false;
			if (cal.Pnts.Count != Pnts.Count) return false;
			for (int i = 0; i < cal.Pnts.Count; i++)
			{
				if (cal.Pnts[i].signal != Pnts[i].signal) return false;
				if (cal.Pnts[i].Distance.Scalar != Pnts[i].Distance.Scalar) return false;
				if (cal.Pnts[i].Distance.UOM != Pnts[i].Distance.UOM) return false;
				if (cal.Pnts[i].snr != Pnts[i].snr) return false;
			}
			return true;
		}

		/// <summary>
		/// Check the cal in the datatable against the cal points held in this object to see if they're the same.
		/// </summary>
		/// <returns></returns>
		public bool Dt_CalEqual()
		{
			if (Dt == null) return false;
			if (Pnts == null) return false;
			if (Dt.Rows.Count != Pnts.Count) return false;
			if (Dt_Gain != Gain) return false;
			if (Dt_RCgain != RCgain) return false;
			if (Dt_Descr != Descr) return false;
			if (Dt_Channel != Channel) return false;
			if (Dt_Slot != Slot) return false;
			for (int i = 0; i < Dt.Rows.Count; i++)
			{
				double dist = (double)Dt.Rows[i]["Distance"];
				clsCalPnt pnt = Pnts[i];
				// The stored distance is turned into the grid's unit before the exact double
				// compare. A point kept in another unit can fail to match after a round trip
				// through conversion.
				if (dist != pnt.Distance.ToDbl(Dt_UOM)) return false;
				if ((double)Dt.Rows[i]["Signal"] != Pnts[i].signal) return false;
				if ((uint)Dt.Rows[i]["SNR"] != Pnts[i].snr) return false;
			}
			return true;
		}

		public override string ToString()
		{
			return (Slot.ToString() + ": " + Descr);
		}

		/// <summary>
		/// Take in a list of traces taken at known distances and convert them into a cal file to be used to linearize a channel.
		/// </summary>
		/// <param name="Tlist"></param>
		/// <param name="slot"></param>
		/// <param name="descr"></param>
		/// <param name="gain"></param>
		/// <param name="channel"></param>
		/// <returns></returns>
		public static clsCalTable TlistToCal(List<clsT> Tlist, int slot, string descr, int gain = 100, int channel = 1)
		{
			clsCalTable cal = new clsCalTable();
			cal.Channel = channel;
			cal.Descr = descr;
			cal.Gain = gain;
			cal.Slot = slot;
			// Points are added in list order with no checks. An empty list gives a table with no
			// points.
			for (int i = 0; i < Tlist.Count; i++)
			{
				clsCalPnt calPnt = default;
				calPnt.Distance = Tlist[i].calDist;
				calPnt.signal = Tlist[i].signal;
				calPnt.snr = Tlist[i].snr;
				cal.Pnts.Add(calPnt);
			}
			return cal;
		}

		/// <summary>
		/// Convert the clsCalTable definition of the table to a datatable table for showing in DB editor.
		/// </summary>
		/// <param name="uom"></param>
		/// <returns></returns>
		public DataTable toDT(E_UOM uom)
		{
			// The grid is rebuilt each time, and the header fields are snapshotted into the Dt_
			// copies. Dt_CalEqual and fromDt use those copies, not the live fields.
			Dt = new DataTable("CalTable");
			Dt.Columns.Add("Distance", typeof(double));
			Dt.Columns.Add("Signal", typeof(double));
			Dt.Columns.Add("SNR", typeof(uint));
			if (Pnts != null)
			{
				for (int i = 0; i < Pnts.Count; i++)
				{
					DataRow row = Dt.NewRow();
					row["Distance"] = Pnts[i].Distance.ToDbl(uom);
					row["Signal"] = Pnts[i].signal;
					row["SNR"] = Pnts[i].snr;
					Dt.Rows.Add(row);
				}
			}
			Dt_Channel = Channel;
			Dt_Descr = Descr;
			Dt_Gain = Gain;
			Dt_RCgain = RCgain;
			Dt_Slot = Slot;
			// Distances in the grid are in this unit. Dt_UOMchange and fromDt read them back using
			// it.
			Dt_UOM = uom;
			return Dt;
		}

		/// <summary>
		/// Put the datatable items into the clsCalTable.
		/// </summary>
		/// <returns></returns>
		public bool fromDt()
		{
			// An empty grid returns false before anything is copied, so the header fields and
			// points keep their earlier values.
			if (Dt.Rows.Count == 0) return false;
			Gain = Dt_Gain;
			Channel = Dt_Channel;
			Descr = Dt_Descr;
			RCgain = Dt_RCgain;
			Slot = Dt_Slot;
			// The points are collected in a new list. Pnts is replaced only after every row has
			// converted.
			List<clsCalPnt> pnts = new List<clsCalPnt>();
			for (int i = 0; i < Dt.Rows.Count; i++)
			{
				double dist = Dt.Rows[i].IsNull("Distance") ? 0 : Convert.ToDouble(Dt.Rows[i]["Distance"]);
				double sig = Dt.Rows[i].IsNull("Signal") ? 0 : Convert.ToDouble(Dt.Rows[i]["Signal"]);
				int snr = Dt.Rows[i].IsNull("SNR") ? 0 : Convert.ToInt32(Dt.Rows[i]["SNR"]);
				// An empty cell counts as zero. Rows whose distance, signal and SNR are all zero
				// count as blank grid rows and are dropped, so the saved table can end up with
				// fewer points than the grid shows.
				if (dist != 0 || sig != 0 || snr != 0)
				{
					clsCalPnt pnt = default;
					pnt.Distance = new DistUOM(dist, Dt_UOM);
					pnt.signal = sig;
					pnt.snr = snr;
					pnts.Add(pnt);
				}
			}
			Pnts = pnts;
			return true;
		}
	}
}
