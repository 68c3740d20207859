/*
 * Wraps a DataGridView to show a calibration table and to record user edits. The grid is bound to
 * the table CT.toDT builds for a unit, and setCal swaps in a new table, sets edit mode and events
 * again and rebinds. Several grid events set UImodChanged for callers to read. The bound table
 * must have columns named "Distance" and "Signal".
 */
namespace SelleLin;

public class clsDataGridView {
    System.Windows.Forms.DataGridView DGV { get; set; }
    public clsCalTable CT { get; set; }
    /// <summary>
    /// Starts read-only with an empty table shown in mm.
    /// </summary>
    public clsDataGridView(System.Windows.Forms.DataGridView dgv) {
        DGV = dgv;
        CT = new();
        
        DataGridEdit(DGV, false);
        DataGridEvents(DGV);
        DGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        DGV.DataSource = CT.toDT(clsUOM.E_UOM.mm);
        dgv.Columns["Distance"]!.DefaultCellStyle.Format = "G6";
        dgv.Columns["Signal"]!.DefaultCellStyle.Format = "N6";
    }
    
    /// <summary>
    /// A calSlot of 0 means the slot currently configured in dms.C.calTable.Val.
    /// </summary>
    public clsDataGridView setCal(clsDMS dms, int calSlot, bool allowEdit = true) {
        if (calSlot == 0) 
            calSlot = dms.C.calTable.Val;
        var ct = dms.CalTables[calSlot];
        var uom = dms.C.uom.Val;
        return setCal(ct, uom, allowEdit);
    }
    /// <summary>
    /// The given table is copied in only when ValidData(true, 24) passes; otherwise the grid shows
    /// an empty table. The returned object is DGV.Tag, which is this wrapper only when it was
    /// created through X_getTagDGV.
    /// </summary>
    public clsDataGridView setCal(clsCalTable ct, clsUOM.E_UOM uom, bool allowEdit = true) {
        CT = new();
        if (ct.ValidData(true, 24))
            CT = new(ct);
        DataGridEdit(DGV, allowEdit);
        DataGridEvents(DGV);
        DGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        DGV.DataSource = CT.toDT(uom);
        DGV.Columns["Distance"]!.DefaultCellStyle.Format = "G6";
        DGV.Columns["Signal"]!.DefaultCellStyle.Format = "N6";

        return (clsDataGridView)DGV.Tag!;
    }
    /// <summary>
    /// Set by every hooked grid event and by DeleteRow; nothing here clears it.
    /// </summary>
    public bool UImodChanged { get; set; }
    public void DataGridEdit(System.Windows.Forms.DataGridView dgv, bool allowEdit = false) {
        // Drops any cell edit in progress before the read-only mode changes.
        dgv.CancelEdit();
        dgv.ReadOnly = !allowEdit;
        dgv.AllowUserToAddRows = allowEdit;
        dgv.AllowUserToDeleteRows = allowEdit;
        dgv.RowHeadersVisible = allowEdit;
    }
    /// <summary>
    /// Only the row of the first selected cell is deleted. A data-bound row is deleted through its
    /// DataRowView so the table marks it deleted.
    /// </summary>
    public void DeleteRow(System.Windows.Forms.DataGridView dgv) {
        if (dgv.SelectedCells == null || dgv.SelectedCells.Count == 0)
            return;
        var row = dgv.SelectedCells[0].OwningRow;
        if (row.DataBoundItem is System.Data.DataRowView drv) drv.Delete(); else dgv.Rows.Remove(row);
        UImodChanged = true;
    }
    /// <summary>
    /// Removing each handler before adding it keeps one subscription, since setCal calls this again
    /// each time. RowsAdded also fires when rows come from binding, so rebinding sets UImodChanged.
    /// </summary>
    public void DataGridEvents(System.Windows.Forms.DataGridView dgv) {
        dgv.UserAddedRow -= dgv_UserChange;
        dgv.UserAddedRow += dgv_UserChange;

        dgv.RowsRemoved -= dgv_UserChange;
        dgv.RowsRemoved += dgv_UserChange;

        dgv.RowValidated -= dgv_UserChange;
        dgv.RowValidated += dgv_UserChange;

        dgv.RowStateChanged -= dgv_UserChange;
        dgv.RowStateChanged += dgv_UserChange;

        dgv.RowsAdded -= dgv_UserChange;
        dgv.RowsAdded += dgv_UserChange;

        dgv.KeyPress -= dgv_UserChange;
        dgv.KeyPress += dgv_UserChange;

        dgv.DataError -= dgvCal_DataError;
        dgv.DataError += dgvCal_DataError;
  }
    public void dgv_UserChange(object? sender, EventArgs e) {
        UImodChanged = true;
    }
    /// <summary>
    /// A cell value the grid cannot accept cancels the edit, so the cell goes back to its previous
    /// value.
    /// </summary>
    public void dgvCal_DataError(object? sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e) {
        if (sender == null)
            return;
        ((System.Windows.Forms.DataGridView)sender)!.CancelEdit();
    }
}
