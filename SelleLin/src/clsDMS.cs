using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Channels;
using System.Windows.Forms;
using static SelleLin.clsUOM;

namespace SelleLin
{
    /// <summary>
    /// One sensor: its config, cal tables by slot, port and telemetry.
    /// </summary>
    public class clsDMS
    {
        public clsConfig C { get; set; } = new clsConfig();
        public Dictionary<int, clsCalTable> CalTables { get; set; } = new Dictionary<int, clsCalTable>();
        public clsCom Com { get; set; } = new clsCom();
        public clsCalNew CalNew { get; set; } = new clsCalNew();
        public ConcurrentQueue<clsT> qThistory { get; set; } = new ConcurrentQueue<clsT>();
        /// <summary>
        /// Holds only the newest reading; a new one drops the one before.
        /// </summary>
        public Channel<clsT> qTlast { get; set; } = Channel.CreateBounded<clsT>(
            new BoundedChannelOptions(1)
            {
                FullMode = BoundedChannelFullMode.DropOldest
            });

        public clsDMS()
        {
        }

        /// <summary>
        /// A new cal: the distances and the confirm error measured at each, same index.
        /// </summary>
        public class clsCalNew
        {
            public List<DistUOM> lstDist { get; set; } = new List<DistUOM>();
            public List<DistUOM> lstConfirmErr { get; set; } = new List<DistUOM>();
        }

        /// <summary>
        /// Lists this sensor's tables of the channel by slot and selects the one the config names
        /// (calTable for channel 1, calTable2 for channel 2). A null box is skipped.
        /// </summary>
        public void CalTablesToComboBox(ComboBox cmb, int channel)
        {
            if (cmb == null) return;
            cmb.Items.Clear();
            int slot = (channel == 2) ? C.calTable2.Val : C.calTable.Val;
            foreach (clsCalTable ct in CalTables.Values.Where(t => t.Channel == channel).OrderBy(t => t.Slot))
            {
                cmb.Items.Add(ct);
                if (ct.Slot == slot) cmb.SelectedItem = ct;
            }
        }
    }
}
