/*
 * Holds a fixed table of named models, each with a near and an optional far range plus a count for
 * each, and turns one model's entry into calibration distances. The table fills a ComboBox, and
 * lookups match a model's Name exactly. getCalTblDist returns the larger of the two ranges, and
 * getCalTbl joins the steps that calArrayUOM builds for the near range and for the span from near
 * to far. An unknown name gives a zero distance or an empty array rather than an error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static SelleLin.Util;

namespace SelleLin
  {
  /*
     * - maps models to cal range parameters
     */

  // ----------------------------

  public class CalRange
    {
    //......................................
    public class Model
      {
      public clsUOM.DistUOM near { get; set; }
      public int nearCnt { get; set; }
      public clsUOM.DistUOM far { get; set; }
      public int farCnt { get; set; }
      public string Name { get; set; } = "none";

      /// <summary>
      /// Takes ready-made distances, so the caller chooses the unit.
      /// </summary>
      public Model(string name, clsUOM.DistUOM near, int nearCnt, clsUOM.DistUOM far, int farCnt)
        {
        Name = name;
        this.near = near;
        this.nearCnt = nearCnt;
        this.far = far;
        this.farCnt = farCnt;
        }

      /// <summary>
      /// Wraps both numbers in clsUOM.E_UOM.mI units; single-range entries leave far at 0.0 and
      /// farCnt at 0, e.g. RC19 has near 30 and far 0.
      /// </summary>
      public Model(string name, double near, int nearCnt, double far = 0.0, int farCnt = 0)
        {
        Name = name;
        this.near = new clsUOM.DistUOM(near, clsUOM.E_UOM.mI);
        this.nearCnt = nearCnt;
        this.far = new clsUOM.DistUOM(far, clsUOM.E_UOM.mI);
        this.farCnt = farCnt;
        }

      /// <summary>
      /// A ComboBox with no DisplayMember shows an item's ToString, so the dropdown lists model
      /// names while SelectedItem stays a Model.
      /// </summary>
      public override string ToString() => Name;
      }

    //......................................
    public static Model[] ModelA =
      {
      new Model("RC19", 30.0, 61),
      new Model("RC20", 65.0, 61),
      new Model("RC25", 30.0, 61),
      new Model("RC31", 40.0, 61),
      new Model("RC32", 80.0, 61),
      new Model("RC33", 125.0, 61),
      new Model("RC59", 80.0, 61),
      new Model("RC60", 160.0, 61),
      new Model("RC61", 200.0, 61),
      new Model("RC100", 200.0, 61),
      new Model("RC125", 350.0, 61),
      new Model("RC171", 500.0, 61),
      new Model("RC225", 100.0, 10,  1000.0, 51),
      new Model("RC290", 160.0, 10,  1600.0, 51),
      new Model("D6",     10.0, 51,    40.0, 40),
      new Model("D12",    12.0, 51,    80.0, 40),
      new Model("D20",     6.0, 51,    50.0, 40),
      new Model("D21",    12.0, 51,    80.0, 40),
      new Model("D47",    15.0, 51,   200.0, 40),
      new Model("D63",    12.0, 51,   120.0, 40),
      new Model("D64",    25.0, 51,   240.0, 40),
      new Model("D100",   20.0, 51,   400.0, 40),
      new Model("D125",   20.0, 51,   600.0, 40),
      new Model("D169",   25.0, 51,   800.0, 40),
      new Model("D170",   45.0, 51,  1200.0, 40),
      new Model("D171",  400.0, 51,  2000.0, 40),
      new Model("D240",  600.0, 51,  3000.0, 40),
      };

    //......................................
    public static void cmbLoad(ComboBox cmb)
      {
      cmb.Items.Clear();
      cmb.Items.AddRange(ModelA);
      // Index 0 is valid only because ModelA is non-empty.
      cmb.SelectedIndex = 0;
      }

    //......................................
    public static clsUOM.DistUOM getCalTblDist(string model)
      {
      // Matching is exact and case-sensitive; with duplicate names, the first entry wins.
      var result = ModelA.FirstOrDefault(x => x.Name == model);

      if (result == null) { return new clsUOM.DistUOM(0.0, clsUOM.E_UOM.mI); }
      // Returns the larger range: RC225 (near 100, far 1000) gives far, while RC19 (near 30, far
      // 0) gives near.
      if (result.near > result.far) { return result.near; }
      return result.far;
      }

    //......................................
    public static clsUOM.DistUOM[] getCalTbl(string model)
      {
      var result = ModelA.FirstOrDefault(x => x.Name == model);
      List<clsUOM.DistUOM> arr = new List<clsUOM.DistUOM>();
      // An unknown model yields an empty array, not null.
      if (result == null) { return arr.ToArray(); }

      // form *1*2*5 step 
      arr = calArrayUOM(result.near, result.nearCnt);

      //----
      var arr2 = calArrayUOM(result.near, result.far, result.farCnt, true, false, true);
      // The far-range steps are appended after the near-range steps.
      arr.AddRange(arr2);

      return arr.ToArray();
      }

    }//class CalRange
  }//nsp
